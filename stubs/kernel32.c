/* Stand-in for Windows' kernel32 off Windows: only WritePrivateProfileString, the one member the
   program calls. The project file builds it with gcc into libkernel32.so beside the program. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Whether text[0..len), without the white space at its ends, is name in any case. */
static int SameName(const char *text, size_t len, const char *name)
{
    while (len > 0 && isspace((unsigned char)*text))
    {
        text++;
        len--;
    }
    while (len > 0 && isspace((unsigned char)text[len - 1]))
    {
        len--;
    }
    return len == strlen(name) && strncasecmp(text, name, len) == 0;
}

/* Sets key to value in section of file, creating the file, section or key where missing;
   every other line stays as it was. Returns 0 when the file could not be written. */
long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    char *text = NULL;
    size_t size = 0;
    FILE *in = fopen(file, "rb");
    if (in)
    {
        fseek(in, 0, SEEK_END);
        size = ftell(in);
        rewind(in);
        text = malloc(size + 1);
        size = fread(text, 1, size, in);
        fclose(in);
    }

    /* The file is written as text[0..cut), the change, then text[resume..size). */
    size_t cut = size;
    size_t resume = size;
    int inSection = 0;
    int sectionFound = 0;
    int replacing = 0;
    size_t next;
    for (size_t start = 0; start < size && !replacing; start = next)
    {
        char *newline = memchr(text + start, '\n', size - start);
        size_t end = newline ? (size_t)(newline - text) : size;
        next = newline ? end + 1 : size;
        if (end > start && text[end - 1] == '\r')
        {
            end--;
        }
        char *line = text + start;
        while (line < text + end && isspace((unsigned char)*line))
        {
            line++;
        }
        char *equals = memchr(line, '=', text + end - line);
        if (line < text + end && *line == '[')
        {
            char *close = memchr(line, ']', text + end - line);
            inSection = close && SameName(line + 1, close - line - 1, section);
            if (inSection)
            {
                sectionFound = 1;
                cut = resume = next;
            }
        }
        else if (inSection && equals && SameName(line, equals - line, key))
        {
            cut = equals + 1 - text;
            resume = end;
            replacing = 1;
        }
        else if (inSection && line < text + end)
        {
            cut = resume = next;
        }
    }

    FILE *out = fopen(file, "wb");
    if (!out)
    {
        free(text);
        return 0;
    }
    fwrite(text, 1, cut, out);
    if (replacing)
    {
        fputs(value, out);
    }
    else
    {
        if (cut > 0 && text[cut - 1] != '\n')
        {
            fputc('\n', out);
        }
        if (!sectionFound)
        {
            fprintf(out, "[%s]\n", section);
        }
        fprintf(out, "%s=%s\n", key, value);
    }
    fwrite(text + resume, 1, size - resume, out);
    free(text);
    return fclose(out) == 0;
}
