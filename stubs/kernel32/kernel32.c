/*
 * Stand-in for the two Windows profile (INI file) functions of kernel32 that CommonBase.INIFile
 * calls: WritePrivateProfileString and GetPrivateProfileString. Built as libkernel32.so beside the
 * assemblies, where Mono finds it for DllImport("kernel32"). Sections and keys match without
 * regard to case; a '\' in the path is read as '/'.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define LINE 1024

static char *unix_path(const char *path)
{
	char *p = strdup(path);
	for (char *c = p; *c; c++)
		if (*c == '\\')
			*c = '/';
	return p;
}

static char *trim(char *s)
{
	while (isspace((unsigned char)*s))
		s++;
	char *end = s + strlen(s);
	while (end > s && isspace((unsigned char)end[-1]))
		*--end = 0;
	return s;
}

/* Is the line "[section]"? */
static int is_section(const char *line, const char *section)
{
	char copy[LINE];
	strncpy(copy, line, LINE - 1);
	copy[LINE - 1] = 0;
	char *t = trim(copy);
	size_t n = strlen(t);
	if (n < 2 || t[0] != '[' || t[n - 1] != ']')
		return -1;
	t[n - 1] = 0;
	return strcasecmp(trim(t + 1), section) == 0;
}

/* Is the line "key=..."? Then *value points at the value. */
static int is_key(char *line, const char *key, char **value)
{
	char *eq = strchr(line, '=');
	if (eq == NULL)
		return 0;
	*eq = 0;
	int match = strcasecmp(trim(line), key) == 0;
	*eq = '=';
	*value = trim(eq + 1);
	return match;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *filePath)
{
	char *path = unix_path(filePath);
	FILE *in = fopen(path, "r");
	size_t size = 0, used = 0;
	char *out = NULL;
	char line[LINE];
	int in_section = 0, done = 0;

	/* The file is copied line by line into out, with the key's line replaced, or added after the
	   section's last line (before the blank lines that end it). */
	FILE *mem = open_memstream(&out, &size);
	int blanks = 0;
	while (in != NULL && fgets(line, LINE, in) != NULL)
	{
		char copy[LINE], *old;
		strcpy(copy, line);
		if (*trim(copy) == 0)
		{
			blanks++;
			continue;
		}
		strcpy(copy, line);
		int s = is_section(line, section);
		if (s >= 0)
		{
			if (in_section && !done)
			{
				fprintf(mem, "%s=%s\n", key, value);
				done = 1;
			}
			in_section = s;
		}
		for (; blanks > 0; blanks--)
			fputc('\n', mem);
		if (s < 0 && in_section && !done && is_key(copy, key, &old))
		{
			fprintf(mem, "%s=%s\n", key, value);
			done = 1;
			continue;
		}
		fputs(line, mem);
		if (line[strlen(line) - 1] != '\n')
			fputc('\n', mem);
	}
	if (!done)
	{
		if (!in_section)
			fprintf(mem, "[%s]\n", section);
		fprintf(mem, "%s=%s\n", key, value);
	}
	for (; blanks > 0; blanks--)
		fputc('\n', mem);
	fclose(mem);
	if (in != NULL)
		fclose(in);
	used = strlen(out);

	FILE *file = fopen(path, "w");
	long ok = file != NULL && fwrite(out, 1, used, file) == used;
	if (file != NULL)
		fclose(file);
	free(out);
	free(path);
	return ok;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *filePath)
{
	char *path = unix_path(filePath);
	FILE *in = fopen(path, "r");
	const char *found = def == NULL ? "" : def;
	char line[LINE], *value = NULL;
	int in_section = 0;

	while (in != NULL && fgets(line, LINE, in) != NULL)
	{
		int s = is_section(line, section);
		if (s >= 0)
			in_section = s;
		else if (in_section && is_key(line, key, &value))
		{
			found = value;
			break;
		}
	}
	int n = 0;
	if (size > 0)
	{
		strncpy(buffer, found, size - 1);
		buffer[size - 1] = 0;
		n = strlen(buffer);
	}
	if (in != NULL)
		fclose(in);
	free(path);
	return n;
}
