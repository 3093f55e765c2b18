/* Stand-in for the Windows kernel32 profile (INI file) calls that src/ApplicationSettings.cs imports.
   The project builds it as libkernel32.so and kernel32.dll.so. Sections and keys match case-insensitively. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Where a walk through one section of an INI text stands: the entry it is on, and the end of the section's last entry (NULL until the section is seen). */
typedef struct
{
    const char *start, *next, *key, *value, *end;
    size_t keylen, valuelen;
    int in;
} walk_t;

/* The whole file, NUL-terminated; empty when it is missing. */
static char *load(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n = 0;
    char *text;
    if (f && fseek(f, 0, SEEK_END) == 0)
        n = ftell(f), rewind(f);
    text = calloc(n + 1, 1);
    if (f)
    {
        text[fread(text, 1, n, f)] = '\0';
        fclose(f);
    }
    return text;
}

static const char *trim(const char *s, size_t *n)
{
    while (*n && isspace((unsigned char)*s))
        s++, (*n)--;
    while (*n && isspace((unsigned char)s[*n - 1]))
        (*n)--;
    return s;
}

static int same(const char *s, size_t n, const char *name)
{
    return strlen(name) == n && strncasecmp(s, name, n) == 0;
}

/* Steps to the next key=value line of section; returns 0 at the end of the text. */
static int next_entry(walk_t *w, const char *section)
{
    while (*w->next)
    {
        const char *eol = strchr(w->next, '\n'), *s, *eq;
        size_t n;
        w->start = w->next;
        w->next = eol ? eol + 1 : w->start + strlen(w->start);
        n = w->next - w->start;
        s = trim(w->start, &n);
        if (n > 1 && s[0] == '[' && s[n - 1] == ']')
        {
            if ((w->in = same(s + 1, n - 2, section)))
                w->end = w->next;
            continue;
        }
        if (!w->in || !(eq = memchr(s, '=', n)))
            continue;
        w->end = w->next;
        w->keylen = eq - s;
        w->key = trim(s, &w->keylen);
        w->valuelen = s + n - eq - 1;
        w->value = trim(eq + 1, &w->valuelen);
        return 1;
    }
    return 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buf, int size, const char *path)
{
    char *text = load(path);
    walk_t w = { .next = text };
    const char *value = def ? def : "";
    size_t n = strlen(value);
    int len;
    while (next_entry(&w, section))
        if (same(w.key, w.keylen, key))
        {
            value = w.value, n = w.valuelen;
            break;
        }
    len = n < (size_t)size ? (int)n : size - 1;
    memcpy(buf, value, len);
    buf[len] = '\0';
    free(text);
    return len;
}

int GetPrivateProfileSection(const char *section, char *buf, int size, const char *path)
{
    char *text = load(path);
    walk_t w = { .next = text };
    int len = 0;
    while (next_entry(&w, section) && len + (int)(w.keylen + w.valuelen) + 3 <= size)
        len += sprintf(buf + len, "%.*s=%.*s", (int)w.keylen, w.key, (int)w.valuelen, w.value) + 1;
    buf[len] = '\0';
    free(text);
    return len;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *text = load(path);
    walk_t w = { .next = text };
    int found;
    const char *cut, *tail;
    FILE *f;
    while ((found = next_entry(&w, section)) && !same(w.key, w.keylen, key))
        ;
    cut = found ? w.start : w.end ? w.end : text + strlen(text);
    tail = found ? w.next : cut;
    if (!(f = fopen(path, "wb")))
    {
        free(text);
        return 0;
    }
    fwrite(text, 1, cut - text, f);
    if (cut > text && cut[-1] != '\n')
        fputc('\n', f);
    if (!w.end)
        fprintf(f, "[%s]\n", section);
    fprintf(f, "%s=%s\n", key, value);
    fputs(tail, f);
    free(text);
    return fclose(f) == 0;
}
