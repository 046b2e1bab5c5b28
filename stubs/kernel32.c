/*
 * Stand-in for Windows' kernel32 profile-string calls, for running under Mono on Linux:
 * WritePrivateProfileString and GetPrivateProfileString, as DrawerConfig's INI methods call them
 * through [DllImport("kernel32")]. Built as libkernel32.so by kernel32.targets. Section and key
 * names match without regard to case; a backslash in the file name is a path separator.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define MAX_LINES 4096

static char *lines[MAX_LINES];
static int count;

static void load(const char *path)
{
    char buf[4096];
    FILE *f = fopen(path, "r");
    count = 0;
    if (!f) return;
    while (count < MAX_LINES && fgets(buf, sizeof buf, f))
    {
        buf[strcspn(buf, "\r\n")] = 0;
        lines[count++] = strdup(buf);
    }
    fclose(f);
}

static void release(void)
{
    for (int i = 0; i < count; i++) free(lines[i]);
    count = 0;
}

static int store(const char *path)
{
    FILE *f = fopen(path, "w");
    for (int i = 0; f && i < count; i++) fprintf(f, "%s\n", lines[i]);
    release();
    return f && fclose(f) == 0;
}

static const char *skip(const char *s)
{
    while (isspace((unsigned char)*s)) s++;
    return s;
}

/* Length of the section name in line i, or -1 when the line is no section header. */
static int section_name(int i, const char **name)
{
    const char *s = skip(lines[i]), *end = strchr(s, ']');
    if (*s != '[' || !end) return -1;
    *name = s + 1;
    return (int)(end - s - 1);
}

/* Length of the key in line i, or -1 when the line holds no key. */
static int key_name(int i, const char **name)
{
    const char *s = skip(lines[i]), *eq = strchr(s, '=');
    int n;
    if (*s == '[' || *s == ';' || !eq) return -1;
    for (n = (int)(eq - s); n > 0 && isspace((unsigned char)s[n - 1]); n--);
    *name = s;
    return n;
}

static int find_section(const char *section)
{
    const char *name;
    for (int i = 0; i < count; i++)
        if (section_name(i, &name) == (int)strlen(section) && strncasecmp(name, section, strlen(section)) == 0)
            return i;
    return -1;
}

static int section_end(int start)
{
    const char *name;
    int i = start + 1;
    while (i < count && section_name(i, &name) < 0) i++;
    return i;
}

static int find_key(int start, const char *key)
{
    const char *name;
    for (int i = start + 1, end = section_end(start); i < end; i++)
        if (key_name(i, &name) == (int)strlen(key) && strncasecmp(name, key, strlen(key)) == 0)
            return i;
    return -1;
}

static void remove_lines(int from, int to)
{
    for (int i = from; i < to; i++) free(lines[i]);
    memmove(lines + from, lines + to, (count - to) * sizeof(char *));
    count -= to - from;
}

static void insert_line(int at, char *line)
{
    if (count == MAX_LINES) return;
    memmove(lines + at + 1, lines + at, (count - at) * sizeof(char *));
    lines[at] = line;
    count++;
}

static char *unix_path(const char *path)
{
    char *p = strdup(path);
    for (char *c = p; *c; c++) if (*c == '\\') *c = '/';
    return p;
}

static char *joined(const char *a, const char *sep, const char *b, const char *end)
{
    char *s = malloc(strlen(a) + strlen(sep) + strlen(b) + strlen(end) + 1);
    sprintf(s, "%s%s%s%s", a, sep, b, end);
    return s;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    if (!section) return 1;
    char *path = unix_path(file);
    load(path);
    int start = find_section(section), at;
    if (!key)
    {
        if (start >= 0) remove_lines(start, section_end(start));
    }
    else if (!value)
    {
        if (start >= 0 && (at = find_key(start, key)) >= 0) remove_lines(at, at + 1);
    }
    else if (start >= 0 && (at = find_key(start, key)) >= 0)
    {
        free(lines[at]);
        lines[at] = joined(key, "=", value, "");
    }
    else
    {
        if (start < 0)
        {
            insert_line(count, joined("[", section, "]", ""));
            start = count - 1;
        }
        for (at = section_end(start); at > start + 1 && *skip(lines[at - 1]) == 0; at--);
        insert_line(at, joined(key, "=", value, ""));
    }
    int ok = store(path);
    free(path);
    return ok;
}

/* Appends text and a zero to the list in buf, as far as it fits before the closing zero. */
static int append(char *buf, int len, int size, const char *text, int n)
{
    if (len + n + 2 > size) return len;
    memcpy(buf + len, text, n);
    buf[len + n] = 0;
    return len + n + 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buf, int size, const char *file)
{
    const char *name;
    int len = 0, n, start;
    char *path = unix_path(file);
    load(path);
    start = section ? find_section(section) : -1;
    if (!section || !key)
    {
        int end = !section ? count : start >= 0 ? section_end(start) : 0;
        for (int i = start + 1; i < end; i++)
        {
            n = section ? key_name(i, &name) : section_name(i, &name);
            if (n >= 0) len = append(buf, len, size, name, n);
        }
        if (size > len) buf[len] = 0;
    }
    else
    {
        int at = start >= 0 ? find_key(start, key) : -1;
        const char *value = at >= 0 ? skip(strchr(lines[at], '=') + 1) : def ? def : "";
        len = (int)strlen(value);
        if (len > size - 1) len = size - 1;
        memcpy(buf, value, len);
        buf[len] = 0;
    }
    release();
    free(path);
    return len;
}
