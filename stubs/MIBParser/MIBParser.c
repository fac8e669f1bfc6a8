/*
 * Stand-in for the native Windows MIBParser.dll that MIBImport calls through DllImport.
 * Net-SNMP's MIB parser (libsnmp) does the parsing; this library walks its tree and answers
 * in the XML that MIBImportUsingNetSNMPLibrary reads. Only the functions that the program
 * calls are written. Strings are returned as const pointers that the library owns, as the
 * native DLL's are: UTF-16 texts stay valid until the next call that returns one, and the
 * reference directory until it is changed. The program copies them and frees none.
 */
#include <net-snmp/net-snmp-config.h>
#include <net-snmp/net-snmp-includes.h>
#include <net-snmp/library/parse.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* A growing text buffer. */
typedef struct
{
    char *text;
    size_t length;
    size_t size;
} buffer;

static void append(buffer *b, const char *s, size_t n)
{
    if (b->length + n + 1 > b->size)
    {
        b->size = (b->length + n + 1) * 2;
        b->text = realloc(b->text, b->size);
    }
    memcpy(b->text + b->length, s, n);
    b->length += n;
    b->text[b->length] = '\0';
}

static void append_text(buffer *b, const char *s)
{
    append(b, s, strlen(s));
}

/* Appends text with the XML special characters escaped. */
static void append_escaped(buffer *b, const char *s)
{
    for (; s && *s; s++)
    {
        switch (*s)
        {
            case '&': append_text(b, "&amp;"); break;
            case '<': append_text(b, "&lt;"); break;
            case '>': append_text(b, "&gt;"); break;
            case '"': append_text(b, "&quot;"); break;
            default:
                if ((unsigned char)*s >= 0x20 || *s == '\n' || *s == '\t' || *s == '\r')
                    append(b, s, 1);
        }
    }
}

static void append_element(buffer *b, const char *name, const char *value)
{
    append_text(b, "<");
    append_text(b, name);
    append_text(b, ">");
    append_escaped(b, value);
    append_text(b, "</");
    append_text(b, name);
    append_text(b, ">");
}

/* The last UTF-16 text returned; the library frees it when it returns the next one. */
static uint16_t *returned_text;

/* Converts UTF-8 to a zero-terminated UTF-16 string that the library owns, and frees the input. */
static const uint16_t *to_utf16(char *utf8)
{
    size_t n = strlen(utf8), i = 0, o = 0;
    uint16_t *out = malloc((n + 1) * sizeof(uint16_t));
    const unsigned char *s = (const unsigned char *)utf8;
    while (i < n)
    {
        uint32_t c = s[i];
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (extra)
            c &= 0x3F >> extra;
        i++;
        for (; extra > 0 && i < n; extra--, i++)
            c = (c << 6) | (s[i] & 0x3F);
        if (c >= 0x10000)
        {
            c -= 0x10000;
            out[o++] = (uint16_t)(0xD800 + (c >> 10));
            out[o++] = (uint16_t)(0xDC00 + (c & 0x3FF));
        }
        else
            out[o++] = (uint16_t)c;
    }
    out[o] = 0;
    free(utf8);
    free(returned_text);
    returned_text = out;
    return out;
}

/* ---- Reference MIB directories and parser state ---- */

static char *reference_dir;
static int initialized;
static buffer parse_log;

/* Collects the parser's error messages while a file is read. */
static int collect_log(int major, int minor, void *server_arg, void *client_arg)
{
    struct snmp_log_message *message = server_arg;
    if (message->priority <= LOG_ERR)
        append_text(&parse_log, message->msg);
    return 0;
}

void SetReferenceMIBDir(const char *dir)
{
    free(reference_dir);
    reference_dir = strdup(dir ? dir : "");
}

const char *GetReferenceMIBDir(void)
{
    return reference_dir ? reference_dir : "";
}

void AddReferenceMIBDir(const char *dir)
{
    if (!reference_dir || !*reference_dir)
    {
        SetReferenceMIBDir(dir);
        return;
    }
    char *joined = malloc(strlen(reference_dir) + strlen(dir) + 2);
    sprintf(joined, "%s%c%s", reference_dir, ENV_SEPARATOR_CHAR, dir);
    free(reference_dir);
    reference_dir = joined;
}

/* Starts the parser anew over the reference directories, with no module loaded. */
int InitializeNetSNMPRelatedData(void)
{
    if (initialized)
        shutdown_mib();
    else
    {
        snmp_disable_stderrlog();
        snmp_enable_calllog();
        snmp_register_callback(SNMP_CALLBACK_LIBRARY, SNMP_CALLBACK_LOGGING, collect_log, NULL);
        netsnmp_ds_set_boolean(NETSNMP_DS_LIBRARY_ID, NETSNMP_DS_LIB_SAVE_MIB_DESCRS, 1);
        netsnmp_ds_set_boolean(NETSNMP_DS_LIBRARY_ID, NETSNMP_DS_LIB_MIB_ERRORS, 1);
        setenv("MIBS", "", 1);
    }
    netsnmp_set_mib_directory(reference_dir ? reference_dir : "");
    netsnmp_init_mib();
    initialized = 1;
    return 1;
}

/* Reads the file with a fresh parser and returns its module name, or NULL; the log holds the errors. */
static char *read_file(const char *path)
{
    InitializeNetSNMPRelatedData();
    parse_log.length = 0;
    append_text(&parse_log, "");
    struct tree *tree = read_mib(path);
    if (!tree)
        return NULL;
    FILE *file = fopen(path, "r");
    char name[MAXTOKEN] = "";
    if (file)
    {
        snmp_get_token(file, name, sizeof name);
        fclose(file);
    }
    return strdup(name);
}

/* ---- Validation ---- */

const uint16_t *ValidateMIBFileContents(const char *path)
{
    buffer out = {0};
    char *module = read_file(path);
    append_text(&out, "<MIBParserResult>");
    const char *missing = strstr(parse_log.text, "Cannot find module (");
    if (missing)
    {
        append_element(&out, "RESULT", "MODULE_DEFINITION_NOT_FOUND");
        for (; missing; missing = strstr(missing, "Cannot find module ("))
        {
            missing += strlen("Cannot find module (");
            const char *end = strchr(missing, ')');
            char name[MAXTOKEN];
            snprintf(name, sizeof name, "%.*s", (int)(end - missing), missing);
            char tag[MAXTOKEN + 16];
            snprintf(tag, sizeof tag, "<MODULE_NAME>%s</", name);
            if (!strstr(out.text, tag))
                append_element(&out, "MODULE_NAME", name);
        }
    }
    else if (!module || parse_log.length > 0)
    {
        /* Net-SNMP writes "<error> (<token>): At line <n> in <file>". */
        char line[16] = "0", file[4096] = "";
        const char *at = strstr(parse_log.text, ": At line ");
        if (at)
            sscanf(at, ": At line %15s in %4095[^\n]", line, file);
        else
            snprintf(file, sizeof file, "%s", path);
        char *first_line = strndup(parse_log.text, strcspn(parse_log.text, "\n"));
        append_element(&out, "RESULT", "ERROR_PARSE_MIB_FILE");
        append_element(&out, "errorLineNumber", line);
        append_element(&out, "errorFileIsSame", strcmp(file, path) == 0 ? "TRUE" : "FALSE");
        append_element(&out, "errorFilePath", file);
        append_element(&out, "errorString", first_line);
        free(first_line);
    }
    else
        append_element(&out, "RESULT", "SUCCESS_PARSE_MIB_FILE");
    append_text(&out, "</MIBParserResult>");
    free(module);
    return to_utf16(out.text);
}

/* ---- Trap extraction ---- */

/* Appends the dotted OID of a node. */
static void append_oid(buffer *b, struct tree *node)
{
    if (node->parent)
    {
        append_oid(b, node->parent);
        append_text(b, ".");
    }
    char number[24];
    snprintf(number, sizeof number, "%lu", node->subid);
    append_text(b, number);
}

/*
 * Finds the "--#" annotations between the definition of name and its "::=", and appends the
 * Annotations element: SEVERITY and SUMMARY as written, ARGUMENTS split into ARGUMENT values.
 */
static void append_annotations(buffer *b, const char *text, const char *name, const char *keyword)
{
    append_text(b, "<Annotations>");
    const char *found = text;
    size_t length = strlen(name);
    while ((found = strstr(found, name)))
    {
        const char *after = found + length;
        int starts_word = found == text || strchr(" \t\r\n", found[-1]);
        while (*after == ' ' || *after == '\t')
            after++;
        if (starts_word && strncmp(after, keyword, strlen(keyword)) == 0)
            break;
        found += length;
    }
    const char *end = found ? strstr(found, "::=") : NULL;
    for (const char *line = found; line && line < end; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : end)
    {
        const char *mark = strstr(line, "--#");
        const char *line_end = strchr(line, '\n');
        if (!mark || (line_end && mark > line_end) || mark > end)
            continue;
        mark += 3;
        size_t line_length = (line_end ? line_end : end) - mark;
        char *annotation = strndup(mark, line_length);
        annotation[strcspn(annotation, "\r")] = '\0';
        char *value = annotation + strcspn(annotation, " \t");
        if (*value)
            *value++ = '\0';
        value += strspn(value, " \t");
        if (strcmp(annotation, "SEVERITY") == 0)
            append_element(b, "SEVERITY", value);
        else if (strcmp(annotation, "SUMMARY") == 0)
        {
            size_t n = strlen(value);
            if (n >= 2 && value[0] == '"' && value[n - 1] == '"')
            {
                value[n - 1] = '\0';
                value++;
            }
            append_element(b, "SUMMARY", value);
        }
        else if (strcmp(annotation, "ARGUMENTS") == 0)
        {
            append_text(b, "<ARGUMENTS>");
            for (char *argument = strtok(value, "{}, \t"); argument; argument = strtok(NULL, "{}, \t"))
                append_element(b, "ARGUMENT", argument);
            append_text(b, "</ARGUMENTS>");
        }
        free(annotation);
    }
    append_text(b, "</Annotations>");
}

/* Whether the node's OID is the given one. */
static int oid_is(struct tree *node, const oid *name, int length)
{
    for (; node && length > 0; node = node->parent)
        if (node->subid != name[--length])
            return 0;
    return !node && length == 0;
}

static void append_trap(buffer *b, struct tree *node, const char *element, const char *keyword, const char *text)
{
    /* The v1 form of a trap's OID (RFC 3584): the enterprise is the OID less its last
     * sub-identifier, and less the zero before it where there is one. */
    struct tree *enterprise = node->parent;
    if (enterprise && enterprise->subid == 0 && enterprise->parent)
        enterprise = enterprise->parent;
    /* RFC 3584 makes the six standard traps generic, with specific-trap 0: a notification
     * snmpTraps.N is generic N - 1, and a TRAP-TYPE of ENTERPRISE snmp is generic its number. */
    static const oid snmp_traps[] = {1, 3, 6, 1, 6, 3, 1, 1, 5}, snmp[] = {1, 3, 6, 1, 2, 1, 11};
    unsigned long generic = 6, specific = node->subid;
    if (oid_is(node->parent, snmp_traps, 9) && node->subid >= 1 && node->subid <= 6)
        generic = node->subid - 1, specific = 0;
    else if (!strcmp(keyword, "TRAP-TYPE") && oid_is(enterprise, snmp, 7))
        generic = node->subid, specific = 0;
    char number[24];
    append_text(b, "<");
    append_text(b, element);
    append_text(b, " name=\"");
    append_escaped(b, node->label);
    append_text(b, "\"><EnterpriseOID>");
    if (enterprise)
        append_oid(b, enterprise);
    append_text(b, "</EnterpriseOID>");
    snprintf(number, sizeof number, "%lu", specific);
    append_element(b, "SpecificTrapID", number);
    snprintf(number, sizeof number, "%lu", generic);
    append_element(b, "GenericTrapID", number);
    append_element(b, "Description", node->description ? node->description : "");
    append_text(b, "<Variables>");
    for (struct varbind_list *variable = node->varbinds; variable; variable = variable->next)
    {
        append_text(b, "<Variable>");
        append_element(b, "Name", variable->vblabel);
        struct tree *object = find_tree_node(variable->vblabel, -1);
        if (object && object->enums)
        {
            append_text(b, "<EnumList>");
            for (struct enum_list *value = object->enums; value; value = value->next)
            {
                snprintf(number, sizeof number, "%d", value->value);
                append_text(b, "<Enum>");
                append_element(b, "Value", number);
                append_element(b, "Label", value->label);
                append_text(b, "</Enum>");
            }
            append_text(b, "</EnumList>");
        }
        append_text(b, "</Variable>");
    }
    append_text(b, "</Variables>");
    append_annotations(b, text, node->label, keyword);
    append_text(b, "</");
    append_text(b, element);
    append_text(b, ">");
}

/* The type of a node: Net-SNMP hangs a TRAP-TYPE under an "enterprise#" node (sub-identifier 0)
 * that carries the type, and leaves the trap's own node untyped. */
static int node_type(struct tree *node)
{
    struct tree *parent = node->parent;
    if (parent && parent->type == TYPE_TRAPTYPE && parent->label[strlen(parent->label) - 1] == '#')
        return TYPE_TRAPTYPE;
    return node->type == TYPE_TRAPTYPE ? TYPE_OTHER : node->type;
}

/* Appends every node of the module of the given type, depth first. */
static void append_traps(buffer *b, struct tree *node, int modid, int type, const char *element, const char *keyword, const char *text)
{
    for (; node; node = node->next_peer)
    {
        if (node_type(node) == type && node->modid == modid)
            append_trap(b, node, element, keyword, text);
        append_traps(b, node->child_list, modid, type, element, keyword, text);
    }
}

static char *read_text(const char *path)
{
    buffer text = {0};
    append_text(&text, "");
    FILE *file = fopen(path, "r");
    char chunk[4096];
    size_t n;
    while (file && (n = fread(chunk, 1, sizeof chunk, file)) > 0)
        append(&text, chunk, n);
    if (file)
        fclose(file);
    return text.text;
}

const uint16_t *ExtractV1andV2TypeTrapsFromMIBFileToXML(const char *path)
{
    buffer out = {0};
    char *module = read_file(path);
    char *text = read_text(path);
    append_text(&out, "<MIB>");
    if (module)
    {
        int modid = which_module(module);
        append_text(&out, "<TrapTypes>");
        append_traps(&out, get_tree_head(), modid, TYPE_TRAPTYPE, "TrapType", "TRAP-TYPE", text);
        append_text(&out, "</TrapTypes><NotificationTypes>");
        append_traps(&out, get_tree_head(), modid, TYPE_NOTIFTYPE, "NotificationType", "NOTIFICATION-TYPE", text);
        append_text(&out, "</NotificationTypes>");
    }
    append_text(&out, "</MIB>");
    free(module);
    free(text);
    return to_utf16(out.text);
}
