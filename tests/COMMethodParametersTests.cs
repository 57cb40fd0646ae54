/*
 * Checks that COMMethodParameters keeps values set through SetValue, returns results written
 * straight into its Values array, and holds one modifier per value whose slots follow the
 * attribute bits.
 */
using Quariza.Utils.COM;
using Xunit;

namespace Quariza.Tests
{
	public class COMMethodParametersTests
	{
		[Fact]
		public void ValuesAreKeptAndByRefResultsReadBack()
		{
			COMMethodParameters parameters = new COMMethodParameters(2);
			parameters.SetValue(0, "in");

			// A COM method writes ByRef results into the array handed to InvokeMember.
			parameters.Values[1] = 42;

			Assert.Equal("in", parameters.GetValue(0));
			Assert.Equal(42, parameters.GetValue(1));
			Assert.Equal(parameters.Values.Length, parameters.Modifiers.Length);
		}

		[Fact]
		public void EachAttributeBitSetsItsOwnSlotAndReplacesTheEarlierOnes()
		{
			COMMethodParameters parameters = new COMMethodParameters(1);
			// A new parameter starts with slot 0 set.
			Assert.True(parameters.Modifiers[0][0]);

			for (int slot = 0; slot < 6; slot++)
			{
				// Passing 1 << slot must set only that slot; for example, slot 2 passes 4 and
				// expects only index 2 true, with earlier slots cleared.
				parameters.SetParameterAttribute(0, 1 << slot);
				for (int i = 0; i < 6; i++)
				{
					Assert.Equal(i == slot, parameters.Modifiers[0][i]);
				}
			}

			// Two combined flags set both their slots, 1 and 4, and clear slot 5 left over from
			// the loop.
			parameters.SetParameterAttribute(0, (int)ParameterAttribute.OutPar | (int)ParameterAttribute.OptionalPar);
			Assert.False(parameters.Modifiers[0][5]);
			Assert.True(parameters.Modifiers[0][1] && parameters.Modifiers[0][4]);
		}
	}
}
