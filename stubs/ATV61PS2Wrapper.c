/*
 * STAND-IN for the drive maker's ATV61PS2Wrapper.dll and the "gp" parameter
 * manager DLL it loads, which can't be had here. It exports the functions that
 * Ps2Interpreter calls through Wrapper (src/ATV61/Ps2Parameters) and does the
 * parameter manager's work from the description it is given. Build: build.sh.
 *
 * Device description (load_device_description), plain XML:
 *   <Device>
 *     <Parameter mnemo="ACC" address="9001" type="1" safety="2" storage="1"
 *                min="1" max="9999" default="30" decimals="1" unit="s"
 *                visible="1" protected="0" signed="0" gpzone="0x200"
 *                value="30" family="10" function="1" dico="ATV_Macro">
 *       <Value value="0" mnemo="STS"/>  list value, or mixed specific value
 *       <Producer value="0"/>           producer-affected value
 *     </Parameter>
 *     <Block first="3100" count="6"/>
 *   </Device>
 * Numbers are decimal or 0x hex, and may be negative (stored as 16 bits).
 * type, safety and storage are the codes of enumType_ID, enumSafetyType_ID and
 * enumStorageType_ID. default, family, function and dico may be left out: a
 * parameter without family or function belongs to none; with a dico, its
 * value mnemonics are returned as "dico#MNEMO". Families and applicative
 * functions are listed in order of first appearance, each with its parameters
 * in description order.
 *
 * UMAS file (upload_file / download_file), little-endian:
 *   4 bytes: type, sub type, version, sub version (the file identifiers)
 *   2 bytes: number of values N
 *   N x 4 bytes: logical address, value
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint16_t value; char mnemonic[48]; } named_value_t;

typedef struct {
    char mnemonic[16], unit[16], dico[24];
    uint16_t address, min, max, def, gp_zone, value;
    int type, safety, storage, has_default, decimals, visible, protect, is_signed;
    named_value_t *values; int value_count;
    int *producer; int producer_count;
} parameter_t;

typedef struct { uint16_t id; uint16_t *addresses; int count; } group_t;
typedef struct { uint16_t first; uint8_t count; } block_t;

typedef struct {
    group_t *families; int family_count;
    group_t *functions; int function_count;
    block_t *blocks; int block_count;
} dictionary_t;

typedef struct pam pam_t;
typedef struct { pam_t *pam; uint8_t ids[4]; uint8_t *buffer; uint16_t size; } mailbox_t;

struct pam {
    parameter_t *params; int count;
    dictionary_t dictionary;
    mailbox_t mailbox;
    int consistency;
};

enum { NUMERICAL_TYPE = 1, LIST_TYPE = 2, MIXED_TYPE = 3, MULTIPLE_LIST_TYPE = 5 };

#define GROW(array, count) ((array) = realloc((array), ((count) + 1) * sizeof(*(array))), &(array)[(count)++])

/* ---- description parsing ---- */

/* Copies the value of attribute name of the element's attributes [p, end) into out. */
static int attribute(const char *p, const char *end, const char *name, char *out, size_t size)
{
    while (p < end) {
        while (p < end && (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n')) p++;
        const char *key = p;
        while (p < end && *p != '=') p++;
        size_t key_length = (size_t)(p - key);
        if (p + 1 >= end || p[1] != '"') return 0;
        const char *value = p + 2, *close = memchr(value, '"', (size_t)(end - value));
        if (!close) return 0;
        if (key_length == strlen(name) && !strncmp(key, name, key_length)) {
            size_t length = (size_t)(close - value) < size - 1 ? (size_t)(close - value) : size - 1;
            memcpy(out, value, length);
            out[length] = '\0';
            return 1;
        }
        p = close + 1;
    }
    return 0;
}

static long number(const char *p, const char *end, const char *name, long fallback, int *found)
{
    char text[32];
    int has = attribute(p, end, name, text, sizeof text);
    if (found) *found = has;
    return has ? strtol(text, NULL, 0) : fallback;
}

static void add_to_group(group_t **groups, int *count, uint16_t id, uint16_t address)
{
    group_t *group = NULL;
    for (int i = 0; i < *count; i++)
        if ((*groups)[i].id == id) group = &(*groups)[i];
    if (!group) {
        group = GROW(*groups, *count);
        memset(group, 0, sizeof *group);
        group->id = id;
    }
    *GROW(group->addresses, group->count) = address;
}

static void add_parameter(pam_t *pam, const char *a, const char *end)
{
    parameter_t *param = GROW(pam->params, pam->count);
    int found;
    memset(param, 0, sizeof *param);
    attribute(a, end, "mnemo", param->mnemonic, sizeof param->mnemonic);
    attribute(a, end, "unit", param->unit, sizeof param->unit);
    attribute(a, end, "dico", param->dico, sizeof param->dico);
    param->address = (uint16_t)number(a, end, "address", 0, NULL);
    param->type = (int)number(a, end, "type", 0, NULL);
    param->safety = (int)number(a, end, "safety", 0, NULL);
    param->storage = (int)number(a, end, "storage", 0, NULL);
    param->min = (uint16_t)number(a, end, "min", 0, NULL);
    param->max = (uint16_t)number(a, end, "max", 0, NULL);
    param->def = (uint16_t)number(a, end, "default", 0, &param->has_default);
    param->decimals = (int)number(a, end, "decimals", 0, NULL);
    param->visible = (int)number(a, end, "visible", 0, NULL);
    param->protect = (int)number(a, end, "protected", 0, NULL);
    param->is_signed = (int)number(a, end, "signed", 0, NULL);
    param->gp_zone = (uint16_t)number(a, end, "gpzone", 0, NULL);
    param->value = (uint16_t)number(a, end, "value", 0, NULL);
    long id = number(a, end, "family", 0, &found);
    if (found) add_to_group(&pam->dictionary.families, &pam->dictionary.family_count, (uint16_t)id, param->address);
    id = number(a, end, "function", 0, &found);
    if (found) add_to_group(&pam->dictionary.functions, &pam->dictionary.function_count, (uint16_t)id, param->address);
}

static void add_value(parameter_t *param, const char *a, const char *end)
{
    char mnemonic[24] = "";
    named_value_t *value = GROW(param->values, param->value_count);
    value->value = (uint16_t)number(a, end, "value", 0, NULL);
    attribute(a, end, "mnemo", mnemonic, sizeof mnemonic);
    snprintf(value->mnemonic, sizeof value->mnemonic, "%s%s%s", param->dico, *param->dico ? "#" : "", mnemonic);
}

/* ---- instance ---- */

void *pam_create_instance(const char *dll_path)
{
    FILE *file = dll_path ? fopen(dll_path, "rb") : NULL;
    if (!file) return NULL;
    fclose(file);
    pam_t *pam = calloc(1, sizeof *pam);
    pam->mailbox.pam = pam;
    pam->mailbox.buffer = calloc(1, 1);
    pam->consistency = 1;
    return pam;
}

int pam_destroy_instance(pam_t *pam)
{
    if (!pam) return 0;
    for (int i = 0; i < pam->count; i++) {
        free(pam->params[i].values);
        free(pam->params[i].producer);
    }
    for (int i = 0; i < pam->dictionary.family_count; i++) free(pam->dictionary.families[i].addresses);
    for (int i = 0; i < pam->dictionary.function_count; i++) free(pam->dictionary.functions[i].addresses);
    free(pam->params);
    free(pam->dictionary.families);
    free(pam->dictionary.functions);
    free(pam->dictionary.blocks);
    free(pam->mailbox.buffer);
    free(pam);
    return 1;
}

/* buffer_size is the caller's character count: the text is read up to its NUL. */
int load_device_description(pam_t *pam, const char *buffer, int buffer_size)
{
    (void)buffer_size;
    if (!pam || !buffer) return 0;
    for (const char *p = strchr(buffer, '<'); p; p = strchr(p, '<')) {
        const char *close = strstr(p, p[1] == '!' ? "-->" : ">");
        if (!close) break;
        if (p[1] != '!' && p[1] != '?' && p[1] != '/') {
            const char *name = p + 1, *a = name;
            while (*a && *a != ' ' && *a != '/' && *a != '>' && *a != '\n' && *a != '\t' && *a != '\r') a++;
            size_t length = (size_t)(a - name);
            const char *end = close[-1] == '/' ? close - 1 : close;
            parameter_t *last = pam->count ? &pam->params[pam->count - 1] : NULL;
            if (length == 9 && !strncmp(name, "Parameter", 9)) {
                add_parameter(pam, a, end);
            } else if (length == 5 && !strncmp(name, "Value", 5) && last) {
                add_value(last, a, end);
            } else if (length == 8 && !strncmp(name, "Producer", 8) && last) {
                *GROW(last->producer, last->producer_count) = (int)number(a, end, "value", 0, NULL);
            } else if (length == 5 && !strncmp(name, "Block", 5)) {
                block_t *block = GROW(pam->dictionary.blocks, pam->dictionary.block_count);
                block->first = (uint16_t)number(a, end, "first", 0, NULL);
                block->count = (uint8_t)number(a, end, "count", 0, NULL);
            }
        }
        p = close + 1;
    }
    return pam->count > 0;
}

static parameter_t *find(pam_t *pam, uint16_t address)
{
    for (int i = 0; pam && i < pam->count; i++)
        if (pam->params[i].address == address) return &pam->params[i];
    return NULL;
}

/* ---- values ---- */

static int in_range(const parameter_t *param, uint16_t value)
{
    if (param->is_signed)
        return (int16_t)value >= (int16_t)param->min && (int16_t)value <= (int16_t)param->max;
    return value >= param->min && value <= param->max;
}

static int is_list_value(const parameter_t *param, uint16_t value)
{
    for (int i = 0; i < param->value_count; i++)
        if (param->values[i].value == value) return 1;
    return 0;
}

int write_value(pam_t *pam, uint16_t value, uint16_t address)
{
    parameter_t *param = find(pam, address);
    if (!param) return 0;
    if (pam->consistency &&
        ((param->type == NUMERICAL_TYPE && !in_range(param, value)) ||
         (param->type == LIST_TYPE && !is_list_value(param, value))))
        return 0;
    param->value = value;
    return 1;
}

int read_value(pam_t *pam, uint16_t *value, uint16_t address)
{
    parameter_t *param = find(pam, address);
    if (!param) return 0;
    *value = param->value;
    return 1;
}

int disable_consistency(pam_t *pam) { if (!pam) return 0; pam->consistency = 0; return 1; }
int enable_consistency(pam_t *pam) { if (!pam) return 0; pam->consistency = 1; return 1; }

int back_to_factory_settings(pam_t *pam)
{
    if (!pam) return 0;
    for (int i = 0; i < pam->count; i++)
        if (pam->params[i].has_default) pam->params[i].value = pam->params[i].def;
    return 1;
}

/* ---- properties ---- */

int get_mnemonic(pam_t *pam, uint16_t address, const char **mnemonic)
{
    parameter_t *param = find(pam, address);
    *mnemonic = param ? param->mnemonic : "XXX";
    return param != NULL;
}

int get_address(pam_t *pam, uint16_t *address, const char *mnemonic)
{
    for (int i = 0; pam && mnemonic && i < pam->count; i++)
        if (!strcmp(pam->params[i].mnemonic, mnemonic)) {
            *address = pam->params[i].address;
            return 1;
        }
    return 0;
}

int get_types(pam_t *pam, int *type, int *safety, int *storage, uint16_t address)
{
    parameter_t *param = find(pam, address);
    if (!param) return 0;
    *type = param->type;
    *safety = param->safety;
    *storage = param->storage;
    return 1;
}

int get_range(pam_t *pam, uint16_t *min, uint16_t *max, uint16_t address)
{
    parameter_t *param = find(pam, address);
    if (!param) return 0;
    *min = param->min;
    *max = param->max;
    return 1;
}

int get_default_value(pam_t *pam, int *has_default, uint16_t *value, uint16_t address)
{
    parameter_t *param = find(pam, address);
    if (!param) return 0;
    *has_default = param->has_default;
    *value = param->def;
    return 1;
}

#define FLAG_GETTER(function, field) \
    int function(pam_t *pam, int *out, uint16_t address) \
    { \
        parameter_t *param = find(pam, address); \
        if (!param) return 0; \
        *out = param->field; \
        return 1; \
    }

FLAG_GETTER(is_visible, visible)
FLAG_GETTER(is_protected, protect)
FLAG_GETTER(is_signed, is_signed)
FLAG_GETTER(get_number_of_decimals, decimals)

int set_protection(pam_t *pam, int protect, uint16_t address)
{
    parameter_t *param = find(pam, address);
    if (!param) return 0;
    param->protect = protect != 0;
    return 1;
}

int get_unit_mnemonic(pam_t *pam, uint16_t address, const char **unit)
{
    parameter_t *param = find(pam, address);
    if (!param) return 0;
    *unit = param->unit;
    return 1;
}

int get_eeprom_gp_zone_mask_value(pam_t *pam, uint16_t *zone, uint16_t address)
{
    parameter_t *param = find(pam, address);
    if (!param) return 0;
    *zone = param->gp_zone;
    return 1;
}

/* ---- list and mixed values ---- */

static int copy_values(int count, const int *source, const named_value_t *named, int *number_of_values, int **values)
{
    if (count == 0) return 0;
    *values = malloc((size_t)count * sizeof(int));
    for (int i = 0; i < count; i++) (*values)[i] = named ? named[i].value : source[i];
    *number_of_values = count;
    return 1;
}

static int is_list(const parameter_t *param)
{
    return param && (param->type == LIST_TYPE || param->type == MULTIPLE_LIST_TYPE);
}

int get_possible_list_values(pam_t *pam, int *number_of_values, int **values, uint16_t address)
{
    parameter_t *param = find(pam, address);
    return is_list(param) && copy_values(param->value_count, NULL, param->values, number_of_values, values);
}

int get_producer_affected_values(pam_t *pam, int *number_of_values, int **values, uint16_t address)
{
    parameter_t *param = find(pam, address);
    return param && copy_values(param->producer_count, param->producer, NULL, number_of_values, values);
}

void release_possible_list_values(int **values) { free(*values); *values = NULL; }
void release_producer_affected_values(int **values) { free(*values); *values = NULL; }

int get_one_list_mnemonic(pam_t *pam, int value, uint16_t address, const char **mnemonic)
{
    parameter_t *param = find(pam, address);
    for (int i = 0; is_list(param) && i < param->value_count; i++)
        if (param->values[i].value == (uint16_t)value) {
            *mnemonic = param->values[i].mnemonic;
            return 1;
        }
    return 0;
}

int get_number_of_mixed_mnemonics(pam_t *pam, int *number, uint16_t address)
{
    parameter_t *param = find(pam, address);
    if (!param || param->type != MIXED_TYPE) return 0;
    *number = param->value_count;
    return 1;
}

int get_one_mixed_specific_value(pam_t *pam, uint16_t *value, int index, uint16_t address, const char **mnemonic)
{
    parameter_t *param = find(pam, address);
    if (!param || param->type != MIXED_TYPE || index < 0 || index >= param->value_count) return 0;
    *value = param->values[index].value;
    *mnemonic = param->values[index].mnemonic;
    return 1;
}

/* ---- dictionary ---- */

dictionary_t *get_dictionary(pam_t *pam) { return pam ? &pam->dictionary : NULL; }

int get_number_of_families(dictionary_t *dico) { return dico->family_count; }
void *get_family(dictionary_t *dico, int index)
{
    return index >= 0 && index < dico->family_count ? &dico->families[index] : NULL;
}
int release_family(dictionary_t *dico, void *family) { return dico && family; }

int get_number_of_applicative_functions(dictionary_t *dico) { return dico->function_count; }
void *get_DIC_applicative_function(dictionary_t *dico, int index)
{
    return index >= 0 && index < dico->function_count ? &dico->functions[index] : NULL;
}
int release_DIC_applicative_function(dictionary_t *dico, void *function) { return dico && function; }

uint8_t get_number_of_blocks(dictionary_t *dico) { return (uint8_t)dico->block_count; }
void *get_a_block(dictionary_t *dico, uint8_t index)
{
    return index < dico->block_count ? &dico->blocks[index] : NULL;
}
int release_block(dictionary_t *dico, void *block) { return dico && block; }
uint8_t get_DB_number_of_parameters(block_t *block) { return block->count; }
uint16_t get_first_parameter_logical_address(block_t *block) { return block->first; }

static int group_address(group_t *group, uint16_t *address, int index)
{
    if (index < 0 || index >= group->count) return 0;
    *address = group->addresses[index];
    return 1;
}

uint16_t get_FAM_identifier(group_t *family) { return family->id; }
int get_FAM_number_of_parameters(group_t *family) { return family->count; }
int get_FAM_parameter_address_by_index(group_t *family, uint16_t *address, int index) { return group_address(family, address, index); }
uint16_t get_APF_identifier(group_t *function) { return function->id; }
int get_APF_number_of_parameters(group_t *function) { return function->count; }
int get_APF_parameter_address_by_index(group_t *function, uint16_t *address, int index) { return group_address(function, address, index); }

/* ---- UMAS mailbox ---- */

mailbox_t *get_umas_mailbox(pam_t *pam) { return pam ? &pam->mailbox : NULL; }

int set_file_identifiers(mailbox_t *mailbox, uint8_t type, uint8_t sub_type, uint8_t version, uint8_t sub_version)
{
    if (!mailbox) return 0;
    mailbox->ids[0] = type;
    mailbox->ids[1] = sub_type;
    mailbox->ids[2] = version;
    mailbox->ids[3] = sub_version;
    return 1;
}

int set_file_size(mailbox_t *mailbox, uint16_t size)
{
    if (!mailbox) return 0;
    mailbox->buffer = realloc(mailbox->buffer, size ? size : 1);
    mailbox->size = size;
    return 1;
}

uint16_t get_file_size(mailbox_t *mailbox) { return mailbox ? mailbox->size : 0; }
void *get_file_buffer(mailbox_t *mailbox) { return mailbox ? mailbox->buffer : NULL; }

int upload_file(mailbox_t *mailbox, int *recreated)
{
    pam_t *pam = mailbox ? mailbox->pam : NULL;
    if (!pam || 6 + 4 * pam->count > 0xFFFF) return 0;
    set_file_size(mailbox, (uint16_t)(6 + 4 * pam->count));
    uint8_t *p = mailbox->buffer;
    memcpy(p, mailbox->ids, 4);
    p[4] = (uint8_t)pam->count;
    p[5] = (uint8_t)(pam->count >> 8);
    for (int i = 0; i < pam->count; i++, p += 4) {
        p[6] = (uint8_t)pam->params[i].address;
        p[7] = (uint8_t)(pam->params[i].address >> 8);
        p[8] = (uint8_t)pam->params[i].value;
        p[9] = (uint8_t)(pam->params[i].value >> 8);
    }
    *recreated = 1;
    return 1;
}

int download_file(mailbox_t *mailbox, int *analysed)
{
    pam_t *pam = mailbox ? mailbox->pam : NULL;
    const uint8_t *p = mailbox ? mailbox->buffer : NULL;
    if (!pam || mailbox->size < 6 || memcmp(p, mailbox->ids, 4)) return 0;
    int count = p[4] | p[5] << 8;
    if (mailbox->size != 6 + 4 * count) return 0;
    for (int pass = 0; pass < 2; pass++) /* check every address first, then write */
        for (int i = 0; i < count; i++) {
            parameter_t *param = find(pam, (uint16_t)(p[6 + 4 * i] | p[7 + 4 * i] << 8));
            if (!param) return 0;
            if (pass) param->value = (uint16_t)(p[8 + 4 * i] | p[9 + 4 * i] << 8);
        }
    *analysed = 1;
    return 1;
}
