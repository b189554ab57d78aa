/*
 * Stand-in for the GenBridge library (Gbfunc.dll), which reads the desktop genealogy programs'
 * own files and can't be had here. Built by gcc as Gbfunc.dll.so, the name .NET loads for
 * DllImport("Gbfunc.dll"). Instead of the vendors' formats it reads a plain text layout:
 *
 *   one record a line: leading spaces, a KIND, one space or tab, then the record text
 *   (pipe-separated fields, as the C# classes parse them); \n in the text stands for CR LF.
 *   KIND is INDIV NAME EVENT RELATIVE EXHIBIT TAGTYPE PLACE CITATION SOURCE REPOSITORY TASK
 *   WITNESS. A line's parent is the nearest line above it with fewer leading spaces. Blank lines
 *   and lines starting with # are skipped. Top-level INDIV lines are the individuals 1..n,
 *   top-level TAGTYPE lines the tag-type table 1..m.
 *
 * The calls answer with the records of that file: First=1 gives the first child of a kind under
 * the current record, First=0 the next one of that kind after the last one returned.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { INDIV, NAME, EVENT, RELATIVE, EXHIBIT, TAGTYPE, PLACE, CITATION, SOURCE, REPOSITORY,
       TASK, WITNESS, KINDS };

static const char *kind_names[KINDS] = { "INDIV", "NAME", "EVENT", "RELATIVE", "EXHIBIT",
    "TAGTYPE", "PLACE", "CITATION", "SOURCE", "REPOSITORY", "TASK", "WITNESS" };

typedef struct {
    int kind;
    int indent;
    int parent;      /* index of the parent record, -1 at the top */
    char *text;
} record;

static record *records = NULL;
static int record_count = 0;
static int current = -1;     /* the current record, -1 before any */
static int buffer_size = 100 * 1024;

static void set_text(char *dest, int size, const char *text)
{
    int n = (int)strlen(text);
    if (size <= 0)
        return;
    if (n > size - 1)
        n = size - 1;
    memcpy(dest, text, n);
    dest[n] = 0;
}

static void set_message(char *message, const char *text)
{
    if (message != NULL)
        set_text(message, 101, text);
}

static void forget(void)
{
    int i;
    for (i = 0; i < record_count; i++)
        free(records[i].text);
    free(records);
    records = NULL;
    record_count = 0;
    current = -1;
}

/* Copies text, turning the two characters \n into CR LF. */
static char *unescape(const char *text)
{
    char *out = malloc(strlen(text) * 2 + 1);
    char *o = out;
    while (*text) {
        if (text[0] == '\\' && text[1] == 'n') {
            *o++ = '\r';
            *o++ = '\n';
            text += 2;
        } else {
            *o++ = *text++;
        }
    }
    *o = 0;
    return out;
}

/* The index of the nth (1-based) top-level record of a kind, or -1. */
static int nth_top(int kind, int n)
{
    int i;
    for (i = 0; i < record_count && n > 0; i++) {
        if (records[i].parent == -1 && records[i].kind == kind && --n == 0)
            return i;
    }
    return -1;
}

static int answer(int index, char *dest)
{
    set_text(dest, buffer_size, records[index].text);
    return 0;
}

/* First=1: the first child of a kind under the current record. First=0: from the current
   record up to the nearest record of that kind, then its next sibling of that kind. */
static int walk(int kind, int first, char *dest, char *message)
{
    int i, from, parent, indent;

    set_message(message, "");
    if (first) {
        parent = current;
        from = current + 1;
    } else {
        from = current;
        while (from >= 0 && records[from].kind != kind)
            from = records[from].parent;
        if (from < 0)
            return 1;
        parent = records[from].parent;
        from = from + 1;
    }
    indent = parent >= 0 ? records[parent].indent : -1;
    for (i = from; i < record_count && records[i].indent > indent; i++) {
        if (records[i].parent == parent && records[i].kind == kind) {
            current = i;
            return answer(i, dest);
        }
    }
    if (!first)
        current = parent;
    return 1;
}

int GbClean(char *aMessage)
{
    forget();
    set_message(aMessage, "");
    return 0;
}

int GbInit(int d_t, int b_size, char *Dest, char *aMessage)
{
    (void)d_t;
    (void)Dest;
    buffer_size = b_size;
    set_message(aMessage, "");
    return 0;
}

int GbOpen(const char *FileName, char *aMessage)
{
    FILE *f;
    static char line[100 * 1024];
    char text[200];
    int stack[256];
    int depth = 0, line_number = 0, kind, indent;
    char *p;
    size_t n;

    forget();
    f = fopen(FileName, "r");
    if (f == NULL) {
        snprintf(text, sizeof text, "Unable to read %s", FileName);
        set_message(aMessage, text);
        return -1;
    }
    while (fgets(line, sizeof line, f) != NULL) {
        line_number++;
        n = strlen(line);
        while (n > 0 && (line[n - 1] == '\n' || line[n - 1] == '\r'))
            line[--n] = 0;
        for (indent = 0; line[indent] == ' '; indent++)
            ;
        p = line + indent;
        if (*p == 0 || *p == '#' || strspn(p, " \t") == strlen(p))
            continue;
        n = strcspn(p, " \t");
        for (kind = 0; kind < KINDS; kind++) {
            if (strlen(kind_names[kind]) == n && strncmp(p, kind_names[kind], n) == 0)
                break;
        }
        if (kind == KINDS) {
            fclose(f);
            forget();
            snprintf(text, sizeof text, "Unknown record kind at line %d of %s", line_number, FileName);
            set_message(aMessage, text);
            return -2;
        }
        p += n;
        if (*p != 0)
            p++;
        while (depth > 0 && records[stack[depth - 1]].indent >= indent)
            depth--;
        records = realloc(records, sizeof(record) * (record_count + 1));
        records[record_count].kind = kind;
        records[record_count].indent = indent;
        records[record_count].parent = depth > 0 ? stack[depth - 1] : -1;
        records[record_count].text = unescape(p);
        if (depth < 256)
            stack[depth++] = record_count;
        record_count++;
    }
    fclose(f);
    set_message(aMessage, "");
    return 0;
}

int GbClose(char *aMessage)
{
    forget();
    set_message(aMessage, "");
    return 0;
}

int GbIndiv(int RecNo, char *Dest, char *aMessage)
{
    int i, count = 0;
    char text[32];

    set_message(aMessage, "");
    if (RecNo == 0) {
        for (i = 0; i < record_count; i++) {
            if (records[i].parent == -1 && records[i].kind == INDIV)
                count++;
        }
        snprintf(text, sizeof text, "%d", count);
        set_text(Dest, buffer_size, text);
        return 0;
    }
    i = nth_top(INDIV, RecNo);
    if (i < 0)
        return 10;
    current = i;
    return answer(i, Dest);
}

int GbTagTypeDirect(int Index, char *Dest, char *aMessage)
{
    int i = nth_top(TAGTYPE, Index);
    set_message(aMessage, "");
    if (i < 0)
        return 1;
    return answer(i, Dest);
}

int GbName(int First, char *Dest, char *aMessage) { return walk(NAME, First, Dest, aMessage); }
int GbEvent(int First, char *Dest, char *aMessage) { return walk(EVENT, First, Dest, aMessage); }
int GbRelative(int First, char *Dest, char *aMessage) { return walk(RELATIVE, First, Dest, aMessage); }
int GbExhibit(int First, char *Dest, char *aMessage) { return walk(EXHIBIT, First, Dest, aMessage); }
int GbTagType(int First, char *Dest, char *aMessage) { return walk(TAGTYPE, First, Dest, aMessage); }
int GbPlaces(int First, char *Dest, char *aMessage) { return walk(PLACE, First, Dest, aMessage); }
int GbCitation(int First, char *Dest, char *aMessage) { return walk(CITATION, First, Dest, aMessage); }
int GbSource(int First, char *Dest, char *aMessage) { return walk(SOURCE, First, Dest, aMessage); }
int GbRepository(int First, char *Dest, char *aMessage) { return walk(REPOSITORY, First, Dest, aMessage); }
int GbTask(int First, char *Dest, char *aMessage) { return walk(TASK, First, Dest, aMessage); }
int GbWitness(int First, char *Dest, char *aMessage) { return walk(WITNESS, First, Dest, aMessage); }
