/* Stand-in for the Windows kernel32 entries that the library imports (cIniFile, cConversions):
   INI files through WritePrivateProfileString / GetPrivateProfileString, and the process heap over the C heap.
   Built into libkernel32.so beside the calling assembly, where Mono loads [DllImport("kernel32")]. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

/* Reads the whole file, NUL-ended; "" when it can't be read. */
static char *read_file(const char *file)
{
    FILE *f = fopen(file, "rb");
    char *data;
    long n = 0;
    if (f && fseek(f, 0, SEEK_END) == 0)
        n = ftell(f), rewind(f);
    data = calloc(1, n + 1);
    if (f) {
        n = fread(data, 1, n, f);
        fclose(f);
    }
    return data;
}

/* Calls line(ctx, raw, name, value, is_section) for each line; returns when line() returns nonzero. */
static int each_line(char *data, void *ctx, int (*line)(void *, const char *, char *, char *, int))
{
    char *next, *raw, *name, *eq;
    int stop = 0;
    for (raw = data; !stop && *raw; raw = next) {
        char copy[4096];
        next = strchr(raw, '\n');
        next = next ? next + 1 : raw + strlen(raw);
        snprintf(copy, sizeof copy, "%.*s", (int)(next - raw), raw);
        name = trim(copy);
        eq = strchr(name, '=');
        if (*name == '[' && strchr(name, ']')) {
            *strchr(name, ']') = 0;
            stop = line(ctx, raw, trim(name + 1), NULL, 1);
        } else {
            if (eq)
                *eq = 0;
            stop = line(ctx, raw, trim(name), eq ? trim(eq + 1) : NULL, 0);
        }
    }
    return stop;
}

struct ini { const char *section, *key, *value; int in_section, done; FILE *out; };

static void put_key(struct ini *p)
{
    fprintf(p->out, "%s=%s\n", p->key, p->value);
    p->done = 1;
}

static int write_line(void *ctx, const char *raw, char *name, char *value, int is_section)
{
    struct ini *p = ctx;
    if (is_section) {
        if (p->in_section && !p->done)
            put_key(p);
        p->in_section = strcasecmp(name, p->section) == 0;
    } else if (p->in_section && !p->done && value && strcasecmp(name, p->key) == 0) {
        put_key(p);
        return 0;
    }
    fprintf(p->out, "%.*s%s", (int)strcspn(raw, "\n"), raw, "\n");
    return 0;
}

int64_t WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    struct ini p = { section, key, value, 0, 0, NULL };
    char *data = read_file(file), *text;
    size_t len;
    FILE *f;
    int ok = 0;
    p.out = open_memstream(&text, &len);
    each_line(data, &p, write_line);
    if (!p.done) {
        if (!p.in_section)
            fprintf(p.out, "[%s]\n", section);
        put_key(&p);
    }
    fclose(p.out);
    f = fopen(file, "wb");
    if (f) {
        ok = fwrite(text, 1, len, f) == len;
        ok = fclose(f) == 0 && ok;
    }
    free(data);
    free(text);
    return ok;
}

static int read_line(void *ctx, const char *raw, char *name, char *value, int is_section)
{
    struct ini *p = ctx;
    if (is_section)
        p->in_section = strcasecmp(name, p->section) == 0;
    else if (p->in_section && value && strcasecmp(name, p->key) == 0) {
        p->value = strdup(value);
        return 1;
    }
    return 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *file)
{
    struct ini p = { section, key, NULL, 0, 0, NULL };
    char *data = read_file(file);
    int found = each_line(data, &p, read_line);
    snprintf(buffer, size, "%s", found ? p.value : def);
    if (found)
        free((char *)p.value);
    free(data);
    return strlen(buffer);
}

void *GetProcessHeap(void)
{
    static int heap;
    return &heap;
}

void *HeapAlloc(void *heap, uint32_t flags, size_t bytes)
{
    return malloc(bytes);
}

int HeapFree(void *heap, uint32_t flags, void *mem)
{
    free(mem);
    return 1;
}
