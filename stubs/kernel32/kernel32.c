/*
 * Stand-in for the four functions of Windows' kernel32.dll that the libraries call, for Mono on
 * Linux, which looks for them in libkernel32.so beside the calling assembly:
 * GetPrivateProfileString (Language), LoadLibraryW, FreeLibrary and FormatMessage
 * (CustomEventLog.GetMessageStringForMessageID). Mono hands Ansi and Auto strings over as UTF-8,
 * LoadLibraryW's path as UTF-16. A "module" here is a PE DLL read into memory, and FormatMessage
 * takes the message from its RT_MESSAGETABLE resource.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { unsigned char *data; long size; } Module;

static char *trim(char *s)
{
	char *end = s + strlen(s);
	while (isspace((unsigned char)*s)) s++;
	while (end > s && isspace((unsigned char)end[-1])) end--;
	*end = '\0';
	return s;
}

static int copy_out(char *buffer, int size, const char *text)
{
	int n = (int)strlen(text);
	if (size <= 0) return 0;
	if (n > size - 1) n = size - 1;
	memcpy(buffer, text, n);
	buffer[n] = '\0';
	return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *defaultValue,
	char *returnValue, int size, const char *iniFile)
{
	char line[4096], *name, *equals;
	int inSection = 0, count;
	FILE *file = iniFile ? fopen(iniFile, "r") : NULL;

	while (file && fgets(line, sizeof line, file))
	{
		name = trim(line);
		if (*name == '[' && strchr(name, ']'))
		{
			*strchr(name, ']') = '\0';
			inSection = strcasecmp(trim(name + 1), section) == 0;
		}
		else if (inSection && (equals = strchr(name, '=')) != NULL)
		{
			*equals = '\0';
			if (strcasecmp(trim(name), key) == 0)
			{
				count = copy_out(returnValue, size, trim(equals + 1));
				fclose(file);
				return count;
			}
		}
	}
	if (file) fclose(file);
	return copy_out(returnValue, size, defaultValue ? defaultValue : "");
}

/* Appends the UTF-8 form of count UTF-16 units to out, which has room for 3 bytes a unit. */
static char *utf16_to_utf8(const unsigned char *text, size_t count, char *out)
{
	for (size_t i = 0; i < count; i++)
	{
		uint32_t c = text[2 * i] | text[2 * i + 1] << 8;
		uint32_t low = i + 1 < count ? (uint32_t)(text[2 * i + 2] | text[2 * i + 3] << 8) : 0;
		if (c >= 0xD800 && c < 0xDC00 && low >= 0xDC00 && low < 0xE000)
		{
			c = 0x10000 + ((c - 0xD800) << 10) + (low - 0xDC00);
			i++;
		}
		if (c < 0x80) *out++ = (char)c;
		else if (c < 0x800) { *out++ = (char)(0xC0 | c >> 6); *out++ = (char)(0x80 | (c & 0x3F)); }
		else
		{
			if (c < 0x10000) *out++ = (char)(0xE0 | c >> 12);
			else { *out++ = (char)(0xF0 | c >> 18); *out++ = (char)(0x80 | (c >> 12 & 0x3F)); }
			*out++ = (char)(0x80 | (c >> 6 & 0x3F));
			*out++ = (char)(0x80 | (c & 0x3F));
		}
	}
	*out = '\0';
	return out;
}

void *LoadLibraryW(const uint16_t *libFilename)
{
	size_t length = 0;
	char path[4096];
	Module *module;
	FILE *file;

	while (libFilename && libFilename[length]) length++;
	if (!libFilename || length > sizeof path / 3 - 1) return NULL;
	utf16_to_utf8((const unsigned char *)libFilename, length, path);

	if ((file = fopen(path, "rb")) == NULL) return NULL;
	module = calloc(1, sizeof *module);
	fseek(file, 0, SEEK_END);
	module->size = ftell(file);
	module->data = malloc(module->size > 0 ? module->size : 1);
	rewind(file);
	if (module->size < 64 || fread(module->data, 1, module->size, file) != (size_t)module->size
		|| memcmp(module->data, "MZ", 2) != 0)
	{
		free(module->data);
		free(module);
		module = NULL;
	}
	fclose(file);
	return module;
}

int FreeLibrary(void *hModule)
{
	Module *module = hModule;
	if (!module) return 0;
	free(module->data);
	free(module);
	return 1;
}

/* The little-endian number of width bytes at offset, 0 where the file is too short. */
static uint32_t read_at(const Module *module, uint32_t offset, int width)
{
	uint32_t value = 0;
	if (offset > (uint32_t)module->size || (uint32_t)module->size - offset < (uint32_t)width) return 0;
	for (int i = width - 1; i >= 0; i--) value = value << 8 | module->data[offset + i];
	return value;
}

/* The file offset of a relative virtual address, found in the section table; 0 if none holds it. */
static uint32_t rva_to_offset(const Module *module, uint32_t rva)
{
	uint32_t header = read_at(module, 0x3C, 4);
	uint32_t sections = header + 24 + read_at(module, header + 20, 2);
	for (uint32_t i = 0; i < read_at(module, header + 6, 2); i++)
	{
		uint32_t entry = sections + 40 * i, start = read_at(module, entry + 12, 4);
		if (rva >= start && rva - start < read_at(module, entry + 16, 4))
			return read_at(module, entry + 20, 4) + (rva - start);
	}
	return 0;
}

/* The entry of a resource directory with the given id, or its first entry for id 0; 0 if none. */
static uint32_t resource_entry(const Module *module, uint32_t root, uint32_t directory, uint32_t id)
{
	uint32_t count = read_at(module, directory + 12, 2) + read_at(module, directory + 14, 2);
	for (uint32_t i = 0; i < count; i++)
	{
		uint32_t entry = directory + 16 + 8 * i;
		if (id == 0 || read_at(module, entry, 4) == id)
			return root + (read_at(module, entry + 4, 4) & 0x7FFFFFFF);
	}
	return 0;
}

/* The message text of the id, UTF-8, in a new buffer; NULL if the table has no such id. */
static char *find_message(const Module *module, uint32_t messageId)
{
	uint32_t header = read_at(module, 0x3C, 4), optional = header + 24, root, table, data;
	uint32_t directories = optional + (read_at(module, optional, 2) == 0x20B ? 112 : 96);

	if (read_at(module, header, 4) != 0x4550 || (root = rva_to_offset(module, read_at(module, directories + 16, 4))) == 0)
		return NULL;
	/* type RT_MESSAGETABLE (11), then its first name and first language */
	if ((table = resource_entry(module, root, root, 11)) == 0 || (table = resource_entry(module, root, table, 0)) == 0
		|| (table = resource_entry(module, root, table, 0)) == 0 || (data = rva_to_offset(module, read_at(module, table, 4))) == 0)
		return NULL;

	for (uint32_t block = 0; block < read_at(module, data, 4); block++)
	{
		uint32_t low = read_at(module, data + 4 + 12 * block, 4), high = read_at(module, data + 8 + 12 * block, 4);
		uint32_t entry = data + read_at(module, data + 12 + 12 * block, 4), length, flags;
		if (messageId < low || messageId > high) continue;
		for (uint32_t id = low; id < messageId; id++) entry += read_at(module, entry, 2);
		length = read_at(module, entry, 2);
		flags = read_at(module, entry + 2, 2);
		if (length < 4 || entry > (uint32_t)module->size || length > module->size - entry) return NULL;
		char *text = malloc(3 * length);
		if (flags & 1)
			utf16_to_utf8(module->data + entry + 4, (length - 4) / 2, text);
		else
		{
			memcpy(text, module->data + entry + 4, length - 4);
			text[length - 4] = '\0';
		}
		return text;
	}
	return NULL;
}

unsigned int FormatMessage(unsigned int dwFlags, void *lpSource, unsigned int dwMessageId,
	unsigned int dwLanguageId, char *lpBuffer, unsigned int nSize, char **Arguments)
{
	char *text = lpSource ? find_message(lpSource, dwMessageId) : NULL, *p;
	unsigned int length = 0;

	for (p = text; p && *p && length + 1 < nSize; p++)
	{
		const char *piece = p;
		size_t pieceLength = 1;
		if (*p == '%' && p[1] == '%') piece = ++p;
		else if (*p == '%' && p[1] == 'n') { piece = "\r\n"; pieceLength = 2; p++; }
		else if (*p == '%' && p[1] >= '1' && p[1] <= '9' && Arguments)
		{
			int index = *++p - '0';
			if (isdigit((unsigned char)p[1])) index = index * 10 + (*++p - '0');
			piece = Arguments[index - 1] ? Arguments[index - 1] : "";
			pieceLength = strlen(piece);
		}
		if (pieceLength > nSize - 1 - length) pieceLength = nSize - 1 - length;
		memcpy(lpBuffer + length, piece, pieceLength);
		length += pieceLength;
	}
	if (nSize > 0 && lpBuffer) lpBuffer[length] = '\0';
	if (text == NULL) return 0;
	free(text);
	return length;
}
