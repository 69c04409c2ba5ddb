/*
 * Stand-in for the Windows profile API under Mono: WritePrivateProfileString and
 * GetPrivateProfileString, as IniPdfwriter.IniFile imports them from "kernel32".
 * Built as libkernel32.so beside the assemblies, where Mono finds it. Sections and keys
 * match without regard to case or to white space around them; a '\' in a file name is
 * read as '/'.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Where a key stands in a file. */
struct place
{
    int section;            /* the section is in the file */
    long line, next;        /* the key's line and the line after it; line is -1 when missing */
    long value, value_end;  /* the key's value, white space removed */
    long insert;            /* where a new key=value line of the section goes */
};

static char *unix_path(const char *file)
{
    char *path = strdup(file), *c;
    for (c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    return path;
}

static char *load(const char *path, long *size)
{
    FILE *f = fopen(path, "rb");
    char *text;
    *size = 0;
    if (!f)
        return calloc(1, 1);
    fseek(f, 0, SEEK_END);
    *size = ftell(f);
    rewind(f);
    text = malloc(*size + 1);
    *size = (long)fread(text, 1, *size, f);
    fclose(f);
    return text;
}

static void trim(const char *text, long *start, long *end)
{
    while (*start < *end && isspace((unsigned char)text[*start]))
        ++*start;
    while (*end > *start && isspace((unsigned char)text[*end - 1]))
        --*end;
}

static int same(const char *text, long start, long end, const char *name)
{
    long from = 0, to = (long)strlen(name);
    trim(name, &from, &to);
    return end - start == to - from && strncasecmp(text + start, name + from, to - from) == 0;
}

static struct place find(const char *text, long size, const char *section, const char *key)
{
    struct place p = { 0, -1, -1, 0, 0, size };
    long line, next, start, end, equals;
    int inside = 0;
    for (line = 0; line < size; line = next)
    {
        const char *newline = memchr(text + line, '\n', size - line);
        next = newline ? newline - text + 1 : size;
        start = line;
        end = next;
        trim(text, &start, &end);
        if (start == end)
            continue;
        if (text[start] == '[')
        {
            const char *close = memchr(text + start, ']', end - start);
            if (inside)
                break;
            if (close)
                end = close - text;
            start++;
            trim(text, &start, &end);
            inside = same(text, start, end, section);
            if (inside)
                p.section = 1, p.insert = next;
            continue;
        }
        if (!inside)
            continue;
        p.insert = next;
        for (equals = start; equals < end && text[equals] != '='; equals++)
            ;
        if (equals == end)
            continue;
        p.value = equals + 1;
        p.value_end = end;
        trim(text, &start, &equals);
        if (same(text, start, equals, key))
        {
            p.line = line;
            p.next = next;
            trim(text, &p.value, &p.value_end);
            break;
        }
    }
    return p;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *filePath)
{
    char *path = unix_path(filePath);
    long size;
    char *text = load(path, &size);
    struct place p = find(text, size, section, key);
    long from = p.line >= 0 ? p.line : p.insert, to = p.line >= 0 ? p.next : p.insert;
    FILE *f = fopen(path, "wb");
    if (f)
    {
        fwrite(text, 1, from, f);
        if (from == size && size > 0 && text[size - 1] != '\n')
            fputc('\n', f);
        if (!p.section)
            fprintf(f, "[%s]\n", section);
        fprintf(f, "%s=%s\n", key, val);
        fwrite(text + to, 1, size - to, f);
        fclose(f);
    }
    free(text);
    free(path);
    return f != NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *retVal, int size, const char *filePath)
{
    char *path = unix_path(filePath);
    long length;
    char *text = load(path, &length);
    struct place p = find(text, length, section, key);
    const char *value = p.line >= 0 ? text + p.value : def;
    long count = p.line >= 0 ? p.value_end - p.value : (long)strlen(def);
    if (count > size - 1)
        count = size - 1;
    if (count >= 0)
    {
        memcpy(retVal, value, count);
        retVal[count] = '\0';
    }
    free(text);
    free(path);
    return count > 0 ? (int)count : 0;
}
