using System;
using System.Reflection;


namespace Quariza.Utils.COM
{
	/// <summary>
	/// Enumeration to represent parameter values in a COM method argument
	/// </summary>
	public enum ParameterAttribute
	{
		/// <summary>
		/// Values are single bits so they can be combined with | and tested one by one in
		/// SetParameterAttribute; the order matches the six modifier slots, 1 maps to slot 0 and 32
		/// to slot 5.
		/// </summary>
		InPar = 1,
		OutPar = 2, 
		LCIDPar = 4,
		RetValPar = 8,
		OptionalPar = 16,
		HasDefault = 32
	}

	/// <summary>
	/// This class is used to manage input and output parameters of a
	/// method within a COM object.
	/// </summary>
	public class COMMethodParameters
	{
		private object[] m_Values;
		private ParameterModifier[] m_Modifiers;

		/// <summary>
		/// Constructor that initializes parameter values & parameter modifiers
		/// </summary>
		/// <param name="parameterCount">Number of parameters within the method</param>
		public COMMethodParameters(int parameterCount)
		{
			// Both arrays have one entry per parameter; InvokeMethod hands on each OutPar slot as
			// the by-reference flag of its argument.
			m_Modifiers = new ParameterModifier[parameterCount];
			m_Values = new object[parameterCount];

			for (int i = 0; i < parameterCount; i++)	
			{
				//6 represents the number of parameter properties. we need 
				//an array of 1 boolean per parameter.
				ParameterModifier mod = new ParameterModifier(6);
				// Every parameter starts as input only, so a caller that sets only values gets
				// plain by-value arguments.
				mod[0] = true;
				
				for (int j = 1; j < 6; j++)
				{
					mod[j] = false;
				}

				m_Modifiers[i] = mod;
			}
		}

		/// <summary>
		/// Sets a parameter value that will be used as an input parameter when
		/// invoking a COM method
		/// </summary>
		/// <param name="parameterIndex">Index represents the order of the
		/// parameter within the method invokation, 0 based.
		/// </param>
		/// <param name="parameterValue">Value for the parameter</param>
		public void SetValue(int parameterIndex, Object parameterValue)
		{
			m_Values[parameterIndex] = parameterValue;
		}

		/// <summary>
		/// Retrieves the current value of a parameter. This is useful when a 
		/// ByRef parameter has been modified.
		/// </summary>
		/// <param name="parameterIndex">Index represents the order of the
		/// parameter within the method invokation, 0 based.
		/// </param>
		/// <returns>Current value of the parameter</returns>
		public object GetValue(int parameterIndex)
		{
			return m_Values[parameterIndex];
		}

		/// <summary>
		/// Sets one or more attributes for a method parameter
		/// </summary>
		/// <param name="parameterIndex">Index represents the order of the
		/// parameter within the method invokation, 0 based</param>
		/// <param name="parameterAttribute">Attribute of the parameter</param>
		public void SetParameterAttribute(int parameterIndex, int 
													parameterAttribute)
		{
			// Clears all six slots first, so each call replaces the earlier attributes instead of
			// adding to them.
			for(int i = 0; i < 6; i++)
			{
				m_Modifiers[parameterIndex][i] = false;
			}
			
		
			// Each test maps one enum bit to one slot, e.g. InPar|OutPar (3) sets slots 0 and 1
			// and leaves the rest false.
			if ((parameterAttribute & (int)ParameterAttribute.InPar)	
				== (int)ParameterAttribute.InPar)
			{
				m_Modifiers[parameterIndex][0] = true;
			}

			if ((parameterAttribute & (int)ParameterAttribute.OutPar) 
				== (int)ParameterAttribute.OutPar)
			{
				m_Modifiers[parameterIndex][1] = true;
			}


			if ((parameterAttribute & (int)ParameterAttribute.LCIDPar) 
				== (int)ParameterAttribute.LCIDPar)
			{
				m_Modifiers[parameterIndex][2] = true;
			}

			if ((parameterAttribute & (int)ParameterAttribute.RetValPar)
				== (int)ParameterAttribute.RetValPar)
			{
				m_Modifiers[parameterIndex][3] = true;
			}


			if ((parameterAttribute & (int)ParameterAttribute.OptionalPar) 
				== (int)ParameterAttribute.OptionalPar)
			{
				m_Modifiers[parameterIndex][4] = true;
			}

			if ((parameterAttribute & (int)ParameterAttribute.HasDefault)
				== (int)ParameterAttribute.HasDefault)
			{
				m_Modifiers[parameterIndex][5] = true;
			}


		}

		/// <summary>
		/// Values of all parameters for a given method call.
		/// </summary>
		public Object[] Values
		{
			// Returns the live array, so values a COM method writes back through ByRef arguments
			// can be read here after the call.
			get
			{
				return m_Values;
			}
		}

		/// <summary>
		/// Modifiers of all paramters for a given method call.
		/// </summary>
		public ParameterModifier[] Modifiers
		{
			get
			{
				return m_Modifiers;
			}
		}

	}

	/// <summary>
	/// This class represents a wrapper around a COM Object, it will instantiate the 
	/// object and invoke its methods using late binding.
	/// </summary>
	/// <example title="Sample sequence to call a method in a COM object">
	/// <code>
	/// //follow the below sequence
	/// COMObject com = new COMObject(id);
	/// int numberParams = 3;
	/// COMMethodParameters parameters = new COMMethodParameters(numberParams);
	/// parameters.SetParameterAttribute(2,(int)ParameterAttribute.HasDefault |
	///	<br/>((int)ParameterAttribute.OptionalPar));
	///	<br/>parameters.SetValue(0,"");
	/// object returnedValue = com.InvokeMethod(methodName,parameters);
	/// </code>
	/// </example>
	public class COMObject
	{
		/// <summary>
		/// Program Id of the COM Object
		/// </summary>
		private string m_ProgramId;
		/// <summary>
		/// Type object representing the COM Object
		/// </summary>
		private Type m_COMType;
		/// <summary>
		/// Insance of the COM Object
		/// </summary>
		private object m_COMObject;

		/// <summary>
		/// Constructor which initializes the COM object
		/// </summary>
		/// <param name="programId">ProgramId to identify the COM Object</param>
		public COMObject(string programId)
		{
			m_ProgramId = programId;
			m_COMType = Type.GetTypeFromProgID(m_ProgramId);
			// Throws if the ProgID is not registered, because GetTypeFromProgID then returns null.
			m_COMObject = Activator.CreateInstance(m_COMType);
		}

		/// <summary>
		/// Invokes a method using late binding against the COM Object
		/// </summary>
		/// <param name="methodName">Name of the method to be invoked</param>
		/// <param name="parameters">Method parameters</param>
		/// <returns>Return value of the COM Object method</returns>
		public object InvokeMethod(string methodName, COMMethodParameters parameters)
		{		
			// A late-bound COM call takes a single modifier with one by-reference flag per
			// argument; an argument goes by reference when its OutPar slot is set.
			ParameterModifier[] byRefModifiers = null;
			if (parameters.Values.Length > 0)
			{
				ParameterModifier byRef = new ParameterModifier(parameters.Values.Length);
				for (int i = 0; i < parameters.Values.Length; i++)
				{
					byRef[i] = parameters.Modifiers[i][1];
				}
				byRefModifiers = new ParameterModifier[] { byRef };
			}

			// Values go in by reference, so ByRef results land back in the parameters object; a
			// failure reaches the caller.
			return m_COMType.InvokeMember(methodName,
				BindingFlags.InvokeMethod,
				null,
				m_COMObject,
				parameters.Values, 
				byRefModifiers, 
				null, 
				null);
		}

		/// <summary>
		/// Gets or sets the ProgramId of the COM object
		/// </summary>
		public string ProgramId
		{
			get
			{
				return m_ProgramId;
			}
			set
			{
				// Changing this does not create a new object; the instance made in the constructor
				// is still the one invoked.
				m_ProgramId = value;
			}
		}


	}
}
