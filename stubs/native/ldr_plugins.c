/* Stand-in for ldr.dll, the program's native plug-in loader (plug-in host part: the session,
 * plug-in, feature, import and stick exports of src/GALRALIX/PluginManager).
 *
 * The real loader hands these calls to the plug-in libraries it loaded. This stand-in hosts the
 * plug-ins of ldr_hosted_plugins (ldr.c) itself, each over a stand-in device made of plain text
 * files, and makes no answer of its own: every value comes from those files.
 *
 *   FilePhone.plg   (ACQUISITION) phones are "*.phone" dump files in the folder named by the
 *                   environment setting LDR_STANDIN_PHONES (default <plug-in folder>/StandIn/Phones);
 *                   each file is one connection.
 *   BackupImport.plg (IMAGE)      a backup file the user chooses ("*.bak").
 *   TowerImport.plg  (IMAGE)      tower and call files named in the import.xml the wizard writes.
 *   Stick.plg        (CSI)        a stick is the folder named by LDR_STANDIN_STICK (default
 *                   <plug-in folder>/StandIn/Stick) holding one "*.base" file per stick base;
 *                   a "*.stk" stick file holds several bases, each opened by a "BASE<tab>name" line.
 *   SimCloner.plg    (SIMCLONER)  source and target cards are "*.sim" files.
 *
 * Record format (dump, backup, stick base), UTF-8, one record per line, fields separated by tabs,
 * '#' starts a comment line:
 *   DEVICE   <name>                        name of the device node
 *   MODEL    <model>                       model of the phone (dump only)
 *   PIN      <pin> [<tries>]               the phone asks for this PIN on Connect (dump only)
 *   PROPERTY <name> <value>                property of the device node
 *   FEATURE  <feature name>                following records belong to this feature (dump only:
 *                                          Contacts, Call logs, Messages, Files)
 *   FOLDER   <path>                        folder (path parts separated by '/')
 *   TABLE    <folder path> <name> <column>...
 *   ROW      <value>...                    row of the last table
 *   BINARY   <folder path> <name> <data> [partial=<n>]
 *            data: text:<text> | hex:<hex digits> | file:<path relative to the record file>;
 *            partial=<n> simulates a transfer cut after n bytes: the binary is marked
 *            "[internal]PartialAcquisition"=1 and a continued acquisition writes the rest.
 *
 * SIM card file: PIN <pin>, TRIES <n> (tries left, kept up to date in the file), then data
 * records (any other lines: ICCID, IMSI, CONTACT, SMS ...), which cloning copies to the target.
 *
 * Tower file: "CellId,Latitude,Longitude,Name" lines; calls file: "Number,CellId,DateTime,
 * Duration" lines, DateTime in the DateTimeGrammar of import.xml (%d %m %Y %H %M %S fields, any
 * separators). Calls inside the import.xml time span become rows of a "Calls" table; with no
 * calls file, the towers become rows of a "Towers" table.
 *
 * Return codes of Connect, FeatureAcquire, ImportInitialize/Execute and the Stick calls:
 * 0 success, 1 failed (SessionGetStatus tells why), 2 aborted. */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

#include "ldr.h"
#include "TransferStream.h"

#define LDR_EXPORT __attribute__((visibility("default")))

#define RESULT_SUCCESS 0
#define RESULT_FAILED 1
#define RESULT_ABORTED 2

#define PATH_BUFFER_LENGTH 1024 /* SourceSessionProcessEvents.SourcePathLength */
#define PIN_BUFFER_LENGTH 64
#define PASSWORD_BUFFER_LENGTH 256
#define STATUS_LENGTH 512
#define MAX_FIELDS 64
#define MAX_FOLDERS 256

/* ---- Callback tables (PluginManager NodeCallbacks, FolderCallbacks, TableCallbacks, BinaryCallbacks) ---- */

typedef struct FolderCallbacks FolderCallbacks;
typedef struct TableCallbacks TableCallbacks;
typedef struct BinaryCallbacks BinaryCallbacks;

struct FolderCallbacks
{
    int (*SetProperty)(void *self, const ldr_char16 *name, const ldr_char16 *value);
    int (*CreateFolder)(void *self, const ldr_char16 *name, FolderCallbacks **folder);
    int (*CreateTable)(void *self, const ldr_char16 *name, int columnCount, const ldr_char16 **columnNames, TableCallbacks **table);
    int (*CreateBinary)(void *self, const ldr_char16 *name, BinaryCallbacks **binary);
};

struct TableCallbacks
{
    int (*SetProperty)(void *self, const ldr_char16 *name, const ldr_char16 *value);
    int (*AddRow)(void *self, int count, const ldr_char16 **values);
};

struct BinaryCallbacks
{
    int (*SetProperty)(void *self, const ldr_char16 *name, const ldr_char16 *value);
    TransferStream *(*GetWriteStream)(void *self);
    TransferStream *(*GetReadStream)(void *self);
    TransferStream *(*GetReadStreamWithParam)(void *self, uint32_t cashSize);
};

/* ---- Session event tables (PluginManager BaseSessionProcessEvents and its two extensions) ---- */

typedef struct
{
    int (*ProgressChanged)(int progress, const ldr_char16 *progressText, const ldr_char16 *topicText, const ldr_char16 *detailsText);
    int (*TotalProgressChanged)(double progress);
    int (*CreateRootNode)(const ldr_char16 *name, FolderCallbacks **folder);
    int (*GetRootNode)(FolderCallbacks **folder);
    int (*IsPluginLogging)(void);
    int (*IsSerialLogging)(void);
    int (*EnableCancel)(int enabled);
} BaseEvents;

typedef struct
{
    BaseEvents base;
    int (*IsFullAcquisition)(void);
    int (*IsQuickAcquisition)(void);
    int (*IsContinueAcquisition)(void);
    int (*RequestPin)(int triesLeft, char *pin);
    int (*RequestPuk)(int triesLeft, char *pin, char *puk);
    int (*RequestPause)(int waitEnable, int waitValue, const ldr_char16 *summary, const ldr_char16 *details);
    int (*RequestSessionNext)(void);
    int (*RequestPassword)(const ldr_char16 *info, ldr_char16 *password);
    int (*RequestAcquisitionResult)(int messageType, const ldr_char16 *caption, const ldr_char16 *message, int isRewrite);
} AcquisitionEvents;

typedef struct
{
    BaseEvents base;
    int (*RequestSourcePath)(ldr_char16 *path, ldr_char16 *name, ldr_char16 *extension);
    int (*RequestTargetPath)(ldr_char16 *path, ldr_char16 *name, ldr_char16 *extension);
    int (*RequestPin)(int triesLeft, char *pin);
} SourceEvents;

/* StickBaseInfo, passed by value to the StickBaseFound callback. */
typedef struct
{
    ldr_char16 *Path;
} LdrStickBaseInfo;

typedef void (*LdrStickBaseFoundCallback)(LdrStickBaseInfo info);

/* ---- Record files ---- */

typedef struct
{
    int count;
    char *fields[MAX_FIELDS];
} Record;

typedef struct
{
    int count;
    Record *records;
    char *directory; /* folder of the file, for "file:" data */
} RecordFile;

/* ---- Features of the file phone ---- */

#define FT_CONTACTS 1
#define FT_MESSAGES (1 << 1)
#define FT_CALLHISTORY (1 << 2)
#define FT_OTHERDATA (1 << 8)

struct Session;

typedef struct
{
    struct Session *session;
    const char *name;
    int type;
    int canContinue;
    int selected;
} Feature;

typedef struct
{
    char *path;
    FolderCallbacks *folder;
} FolderEntry;

typedef struct Session
{
    const LdrHostedPlugin *plugin;
    char *pluginFolder;
    AcquisitionEvents acquisitionEvents;
    SourceEvents sourceEvents;
    BaseEvents *events;
    volatile int aborted;

    char action[STATUS_LENGTH];
    char result[STATUS_LENGTH];
    char advice[STATUS_LENGTH];

    /* file phone */
    char **connections;
    int connectionCount;
    int selectedConnection;
    char **models;
    int modelCount;
    int selectedModel;
    Feature features[4];
    Feature properties;
    RecordFile *dump;
    int continued; /* partial binaries resumed so far */

    /* import, stick, SIM cloner */
    RecordFile *source;
    char *sourcePath;

    /* nodes built */
    FolderCallbacks *root;
    FolderEntry folders[MAX_FOLDERS];
    int folderCount;
    TableCallbacks *table;
    int tableColumns;
} Session;

/* ---- Small helpers ---- */

static char *duplicate(const char *text)
{
    char *copy = (char *)malloc(strlen(text) + 1);
    if (copy != NULL)
        strcpy(copy, text);
    return copy;
}

/* Paths from the program may use backslashes (MONO_IOMAP): turn them into slashes. */
static char *native_path(const ldr_char16 *path)
{
    char *result = ldr_utf8_from_utf16(path);
    char *p;
    if (result == NULL)
        return NULL;
    for (p = result; *p; p++)
        if (*p == '\\')
            *p = '/';
    return result;
}

static char *join_path(const char *folder, const char *name)
{
    char *path = (char *)malloc(strlen(folder) + strlen(name) + 2);
    if (path == NULL)
        return NULL;
    strcpy(path, folder);
    if (path[0] != 0 && path[strlen(path) - 1] != '/')
        strcat(path, "/");
    strcat(path, name);
    return path;
}

static char *parent_folder(const char *path)
{
    char *folder = duplicate(path);
    char *slash = strrchr(folder, '/');
    if (slash != NULL)
        *slash = 0;
    else
        strcpy(folder, ".");
    return folder;
}

static const char *file_name(const char *path)
{
    const char *slash = strrchr(path, '/');
    return slash != NULL ? slash + 1 : path;
}

static int ends_with(const char *text, const char *suffix)
{
    size_t length = strlen(text);
    size_t suffixLength = strlen(suffix);
    return length >= suffixLength && strcasecmp(text + length - suffixLength, suffix) == 0;
}

static int is_file(const char *path)
{
    struct stat info;
    return stat(path, &info) == 0 && S_ISREG(info.st_mode);
}

static void copy_utf16(ldr_char16 *buffer, int size, const char *text)
{
    ldr_char16 *converted = ldr_utf16_from_utf8(text != NULL ? text : "");
    int i = 0;
    if (buffer == NULL || size <= 0)
    {
        free(converted);
        return;
    }
    if (converted != NULL)
        for (; i + 1 < size && converted[i]; i++)
            buffer[i] = converted[i];
    buffer[i] = 0;
    free(converted);
}

static void set_status(Session *session, const char *action, const char *result, const char *advice)
{
    snprintf(session->action, STATUS_LENGTH, "%s", action);
    snprintf(session->result, STATUS_LENGTH, "%s", result);
    snprintf(session->advice, STATUS_LENGTH, "%s", advice);
}

static int aborted(Session *session)
{
    if (session->aborted)
    {
        set_status(session, "Acquisition", "The session was aborted by the user.", "Start the wizard again to repeat it.");
        return 1;
    }
    return 0;
}

static char *read_file(const char *path, long *size)
{
    FILE *file = fopen(path, "rb");
    char *data;
    long length;
    if (file == NULL)
        return NULL;
    fseek(file, 0, SEEK_END);
    length = ftell(file);
    fseek(file, 0, SEEK_SET);
    data = (char *)malloc(length + 1);
    if (data != NULL && fread(data, 1, length, file) != (size_t)length)
    {
        free(data);
        data = NULL;
    }
    fclose(file);
    if (data != NULL)
    {
        data[length] = 0;
        if (size != NULL)
            *size = length;
    }
    return data;
}

/* Splits a text into lines, without line ends, skipping empty and '#' lines. */
static char **split_lines(char *text, int *count)
{
    char **lines = NULL;
    int n = 0;
    char *line = text;
    while (line != NULL && *line)
    {
        char *end = strchr(line, '\n');
        char *next = end != NULL ? end + 1 : NULL;
        if (end != NULL)
            *end = 0;
        if (end != NULL && end > line && end[-1] == '\r')
            end[-1] = 0;
        if (line[0] != 0 && line[0] != '#')
        {
            lines = (char **)realloc(lines, (n + 1) * sizeof(char *));
            lines[n++] = line;
        }
        line = next;
    }
    *count = n;
    return lines;
}

static RecordFile *load_records(const char *path)
{
    char *text = read_file(path, NULL);
    RecordFile *file;
    char **lines;
    int count;
    int i;

    if (text == NULL)
        return NULL;

    file = (RecordFile *)calloc(1, sizeof(RecordFile));
    file->directory = parent_folder(path);
    lines = split_lines(text, &count);
    file->records = (Record *)calloc(count > 0 ? count : 1, sizeof(Record));
    for (i = 0; i < count; i++)
    {
        Record *record = &file->records[file->count++];
        char *field = lines[i];
        while (field != NULL && record->count < MAX_FIELDS)
        {
            char *tab = strchr(field, '\t');
            if (tab != NULL)
                *tab = 0;
            record->fields[record->count++] = duplicate(field);
            field = tab != NULL ? tab + 1 : NULL;
        }
    }
    free(lines);
    free(text);
    return file;
}

static void free_records(RecordFile *file)
{
    int i, j;
    if (file == NULL)
        return;
    for (i = 0; i < file->count; i++)
        for (j = 0; j < file->records[i].count; j++)
            free(file->records[i].fields[j]);
    free(file->records);
    free(file->directory);
    free(file);
}

static const char *field(const Record *record, int index)
{
    return index < record->count ? record->fields[index] : "";
}

static int is_record(const Record *record, const char *kind)
{
    return record->count > 0 && strcmp(record->fields[0], kind) == 0;
}

static const Record *find_record(const RecordFile *file, const char *kind)
{
    int i;
    for (i = 0; i < file->count; i++)
        if (is_record(&file->records[i], kind))
            return &file->records[i];
    return NULL;
}

/* ---- Reporting ---- */

static void progress(Session *session, int percent, const char *topic, const char *details)
{
    ldr_char16 *topic16 = topic != NULL ? ldr_utf16_from_utf8(topic) : NULL;
    ldr_char16 *details16 = details != NULL ? ldr_utf16_from_utf8(details) : NULL;
    if (session->events->ProgressChanged != NULL)
        session->events->ProgressChanged(percent, NULL, topic16, details16);
    if (session->events->TotalProgressChanged != NULL)
        session->events->TotalProgressChanged((double)percent);
    free(topic16);
    free(details16);
}

/* ---- Building nodes through the callbacks ---- */

static int set_property(void *callbacks, const char *name, const char *value)
{
    FolderCallbacks *node = (FolderCallbacks *)callbacks; /* SetProperty is first in every table */
    ldr_char16 *name16 = ldr_utf16_from_utf8(name);
    ldr_char16 *value16 = ldr_utf16_from_utf8(value);
    int result = node->SetProperty(node, name16, value16);
    free(name16);
    free(value16);
    return result;
}

static int create_root(Session *session, const char *name)
{
    ldr_char16 *name16 = ldr_utf16_from_utf8(name);
    int i;
    int result = session->events->CreateRootNode(name16, &session->root);
    free(name16);
    for (i = 0; i < session->folderCount; i++)
        free(session->folders[i].path);
    session->folderCount = 0;
    session->table = NULL;
    return result == 0 && session->root != NULL;
}

/* The folder with the given '/'-separated path under the root, created on first use. */
static FolderCallbacks *get_folder(Session *session, const char *path)
{
    char *parentPath;
    char *slash;
    FolderCallbacks *parent;
    FolderCallbacks *folder = NULL;
    ldr_char16 *name16;
    int i;

    if (path == NULL || path[0] == 0)
        return session->root;
    for (i = 0; i < session->folderCount; i++)
        if (strcmp(session->folders[i].path, path) == 0)
            return session->folders[i].folder;

    parentPath = duplicate(path);
    slash = strrchr(parentPath, '/');
    if (slash != NULL)
        *slash = 0;
    parent = get_folder(session, slash != NULL ? parentPath : "");
    name16 = ldr_utf16_from_utf8(slash != NULL ? path + (slash - parentPath) + 1 : path);
    free(parentPath);
    if (parent == NULL || parent->CreateFolder(parent, name16, &folder) != 0)
        folder = NULL;
    free(name16);

    if (folder != NULL && session->folderCount < MAX_FOLDERS)
    {
        session->folders[session->folderCount].path = duplicate(path);
        session->folders[session->folderCount].folder = folder;
        session->folderCount++;
    }
    return folder;
}

static int hex_value(char c)
{
    if (c >= '0' && c <= '9')
        return c - '0';
    if (c >= 'a' && c <= 'f')
        return c - 'a' + 10;
    if (c >= 'A' && c <= 'F')
        return c - 'A' + 10;
    return -1;
}

/* The bytes a BINARY record's data field stands for. */
static unsigned char *binary_data(const RecordFile *file, const char *spec, long *size)
{
    if (strncmp(spec, "text:", 5) == 0)
    {
        *size = (long)strlen(spec + 5);
        return (unsigned char *)duplicate(spec + 5);
    }
    if (strncmp(spec, "hex:", 4) == 0)
    {
        const char *p = spec + 4;
        unsigned char *data = (unsigned char *)malloc(strlen(p) / 2 + 1);
        long n = 0;
        while (p[0] && p[1])
        {
            int high = hex_value(p[0]);
            int low = hex_value(p[1]);
            if (high < 0 || low < 0)
                break;
            data[n++] = (unsigned char)(high * 16 + low);
            p += 2;
        }
        *size = n;
        return data;
    }
    if (strncmp(spec, "file:", 5) == 0)
    {
        char *path = spec[5] == '/' ? duplicate(spec + 5) : join_path(file->directory, spec + 5);
        unsigned char *data = (unsigned char *)read_file(path, size);
        free(path);
        return data;
    }
    return NULL;
}

static int write_stream(TransferStream *stream, const unsigned char *data, long size)
{
    long done = 0;
    while (done < size)
    {
        int chunk = (int)((size - done) > 65536 ? 65536 : (size - done));
        int written = 0;
        if (stream->Write(stream, data + done, chunk, &written) != 0)
            return 0;
        done += chunk;
    }
    return 1;
}

/* Adds one record (FOLDER, TABLE, ROW, BINARY, PROPERTY) to the nodes of the session. */
static int build_record(Session *session, const RecordFile *file, const Record *record)
{
    if (is_record(record, "PROPERTY"))
    {
        return set_property(session->root, field(record, 1), field(record, 2)) == 1;
    }
    if (is_record(record, "FOLDER"))
    {
        return get_folder(session, field(record, 1)) != NULL;
    }
    if (is_record(record, "TABLE"))
    {
        FolderCallbacks *folder = get_folder(session, field(record, 1));
        ldr_char16 *name16;
        ldr_char16 *columns[MAX_FIELDS];
        int count = record->count > 3 ? record->count - 3 : 0;
        int i;
        int ok;

        if (folder == NULL)
            return 0;
        name16 = ldr_utf16_from_utf8(field(record, 2));
        for (i = 0; i < count; i++)
            columns[i] = ldr_utf16_from_utf8(record->fields[i + 3]);
        session->table = NULL;
        ok = folder->CreateTable(folder, name16, count, (const ldr_char16 **)columns, &session->table) == 0;
        session->tableColumns = count;
        for (i = 0; i < count; i++)
            free(columns[i]);
        free(name16);
        return ok && session->table != NULL;
    }
    if (is_record(record, "ROW"))
    {
        ldr_char16 *values[MAX_FIELDS];
        int count = record->count - 1;
        int i;
        int ok;

        if (session->table == NULL)
            return 0;
        for (i = 0; i < count; i++)
            values[i] = ldr_utf16_from_utf8(record->fields[i + 1]);
        ok = session->table->AddRow(session->table, count, (const ldr_char16 **)values) == 1;
        for (i = 0; i < count; i++)
            free(values[i]);
        return ok;
    }
    if (is_record(record, "BINARY"))
    {
        FolderCallbacks *folder = get_folder(session, field(record, 1));
        BinaryCallbacks *binary = NULL;
        TransferStream *stream;
        ldr_char16 *name16;
        unsigned char *data;
        long size = 0;
        long partial = -1;
        int ok;

        if (folder == NULL)
            return 0;
        if (strncmp(field(record, 4), "partial=", 8) == 0)
            partial = atol(field(record, 4) + 8);
        data = binary_data(file, field(record, 3), &size);
        if (data == NULL)
            return 0;

        name16 = ldr_utf16_from_utf8(field(record, 2));
        ok = folder->CreateBinary(folder, name16, &binary) == 0 && binary != NULL;
        free(name16);
        if (ok)
        {
            stream = binary->GetWriteStream(binary);
            ok = stream != NULL;
            if (ok)
            {
                long count = (partial >= 0 && partial < size) ? partial : size;
                ok = write_stream(stream, data, count);
                stream->Close(stream);
                if (ok && count < size)
                    set_property(binary, "[internal]PartialAcquisition", "1");
            }
        }
        free(data);
        return ok;
    }
    /* DEVICE, MODEL, PIN, FEATURE and unknown records add nothing. */
    return 1;
}

/* Builds the records of a file, or those of one feature section, reporting progress. */
static int build_records(Session *session, const RecordFile *file, const char *feature, const char *topic)
{
    const char *section = NULL;
    int total = 0;
    int done = 0;
    int i;

    for (i = 0; i < file->count; i++)
    {
        if (is_record(&file->records[i], "FEATURE"))
            section = field(&file->records[i], 1);
        else if (feature == NULL || (section != NULL && strcmp(section, feature) == 0))
            total++;
    }

    section = NULL;
    for (i = 0; i < file->count; i++)
    {
        const Record *record = &file->records[i];
        if (is_record(record, "FEATURE"))
        {
            section = field(record, 1);
            continue;
        }
        if (feature != NULL && (section == NULL || strcmp(section, feature) != 0))
            continue;
        if (aborted(session))
            return RESULT_ABORTED;
        if (!build_record(session, file, record))
        {
            char text[STATUS_LENGTH];
            snprintf(text, sizeof(text), "The record \"%s %s\" could not be added to the case.", field(record, 0), field(record, 1));
            set_status(session, topic, text, "Check the record in the source file.");
            return RESULT_FAILED;
        }
        done++;
        progress(session, total > 0 ? done * 100 / total : 100, topic, field(record, 0));
    }
    return RESULT_SUCCESS;
}

/* ---- Plug-in folders ---- */

static char *standin_folder(Session *session, const char *variable, const char *fallback)
{
    const char *value = getenv(variable);
    if (value != NULL && value[0] != 0)
        return duplicate(value);
    return join_path(session->pluginFolder, fallback);
}

static int compare_strings(const void *a, const void *b)
{
    return strcmp(*(const char *const *)a, *(const char *const *)b);
}

/* Sorted full paths of the files of a folder ending with the suffix. */
static char **list_files(const char *folder, const char *suffix, int *count)
{
    DIR *directory = opendir(folder);
    struct dirent *entry;
    char **files = NULL;
    int n = 0;

    if (directory != NULL)
    {
        while ((entry = readdir(directory)) != NULL)
        {
            char *path;
            if (!ends_with(entry->d_name, suffix))
                continue;
            path = join_path(folder, entry->d_name);
            if (!is_file(path))
            {
                free(path);
                continue;
            }
            files = (char **)realloc(files, (n + 1) * sizeof(char *));
            files[n++] = path;
        }
        closedir(directory);
    }
    if (n > 1)
        qsort(files, n, sizeof(char *), compare_strings);
    *count = n;
    return files;
}

static void free_list(char **list, int count)
{
    int i;
    for (i = 0; i < count; i++)
        free(list[i]);
    free(list);
}

/* ---- Sessions ---- */

static const LdrHostedPlugin *find_plugin(const char *path)
{
    int i;
    for (i = 0; i < ldr_hosted_plugin_count; i++)
        if (strcasecmp(file_name(path), ldr_hosted_plugins[i].file) == 0)
            return &ldr_hosted_plugins[i];
    return NULL;
}

static int is_plugin(const Session *session, const char *file)
{
    return session != NULL && session->plugin != NULL && strcasecmp(session->plugin->file, file) == 0;
}

LDR_EXPORT void *CreateSessionInstance(const ldr_char16 *path, const void *events)
{
    Session *session = (Session *)calloc(1, sizeof(Session));
    char *pluginPath = native_path(path);

    session->plugin = pluginPath != NULL ? find_plugin(pluginPath) : NULL;
    session->pluginFolder = parent_folder(pluginPath != NULL ? pluginPath : ".");
    free(pluginPath);

    /* The managed table is pinned only during this call, so it is copied. */
    if (session->plugin != NULL && session->plugin->type == LDR_PLUGIN_ACQUISITION)
    {
        if (events != NULL)
            memcpy(&session->acquisitionEvents, events, sizeof(AcquisitionEvents));
        session->events = &session->acquisitionEvents.base;
    }
    else
    {
        if (events != NULL)
            memcpy(&session->sourceEvents, events, sizeof(SourceEvents));
        session->events = &session->sourceEvents.base;
    }

    session->selectedConnection = -1;
    session->selectedModel = -1;
    {
        static const char *names[4] = { "Contacts", "Call logs", "Messages", "Files" };
        static const int types[4] = { FT_CONTACTS, FT_CALLHISTORY, FT_MESSAGES, FT_OTHERDATA };
        int i;
        for (i = 0; i < 4; i++)
        {
            session->features[i].session = session;
            session->features[i].name = names[i];
            session->features[i].type = types[i];
            session->features[i].canContinue = (types[i] == FT_OTHERDATA);
        }
        session->properties.session = session;
        session->properties.name = "Properties";
        session->properties.type = -1;
    }
    if (session->plugin == NULL)
        set_status(session, "Loading the plug-in", "The plug-in is not hosted by the stand-in loader.", "Check the plug-in folder.");
    return session;
}

LDR_EXPORT void FreeInstance(void *core)
{
    Session *session = (Session *)core;
    int i;
    if (session == NULL)
        return;
    free_list(session->connections, session->connectionCount);
    free_list(session->models, session->modelCount);
    free_records(session->dump);
    free_records(session->source);
    free(session->sourcePath);
    for (i = 0; i < session->folderCount; i++)
        free(session->folders[i].path);
    free(session->pluginFolder);
    free(session);
}

/* The plug-in interface is the session itself. */
LDR_EXPORT void *GetPluginInstance(void *core)
{
    return core;
}

LDR_EXPORT void SessionAbort(void *core)
{
    if (core != NULL)
        ((Session *)core)->aborted = 1;
}

/* Last status: what was done, what came of it, what the user can do. */
LDR_EXPORT int SessionGetStatus(void *core, ldr_char16 *action, ldr_char16 *result, ldr_char16 *advice, int size)
{
    Session *session = (Session *)core;
    if (session == NULL)
        return 0;
    copy_utf16(action, size, session->action);
    copy_utf16(result, size, session->result);
    copy_utf16(advice, size, session->advice);
    return 1;
}

/* ---- File phone: models, connections, help, connect ---- */

static void load_connections(Session *session)
{
    char *folder = standin_folder(session, "LDR_STANDIN_PHONES", "StandIn/Phones");
    int i;

    free_list(session->connections, session->connectionCount);
    session->connections = list_files(folder, ".phone", &session->connectionCount);
    free(folder);

    free_list(session->models, session->modelCount);
    session->models = NULL;
    session->modelCount = 0;
    for (i = 0; i < session->connectionCount; i++)
    {
        RecordFile *dump = load_records(session->connections[i]);
        const Record *model = dump != NULL ? find_record(dump, "MODEL") : NULL;
        int known = 0;
        int j;
        if (model != NULL)
        {
            for (j = 0; j < session->modelCount; j++)
                if (strcmp(session->models[j], field(model, 1)) == 0)
                    known = 1;
            if (!known)
            {
                session->models = (char **)realloc(session->models, (session->modelCount + 1) * sizeof(char *));
                session->models[session->modelCount++] = duplicate(field(model, 1));
            }
        }
        free_records(dump);
    }
}

LDR_EXPORT void GetModels(void *core, void *sessionCore, void (*onModelFound)(const ldr_char16 *model))
{
    Session *session = (Session *)sessionCore;
    int i;
    (void)core;
    if (!is_plugin(session, "FilePhone.plg") || onModelFound == NULL)
        return;
    load_connections(session);
    for (i = 0; i < session->modelCount; i++)
    {
        ldr_char16 *model = ldr_utf16_from_utf8(session->models[i]);
        onModelFound(model);
        free(model);
    }
}

LDR_EXPORT void SelectModel(void *core, int modelId)
{
    ((Session *)core)->selectedModel = modelId;
}

LDR_EXPORT void GetConnections(void *core, void *sessionCore, void (*onConnectionFound)(const ldr_char16 *connection))
{
    Session *session = (Session *)sessionCore;
    int i;
    (void)core;
    if (!is_plugin(session, "FilePhone.plg") || onConnectionFound == NULL)
        return;
    if (session->connections == NULL)
        load_connections(session);
    for (i = 0; i < session->connectionCount; i++)
    {
        ldr_char16 *connection = ldr_utf16_from_utf8(file_name(session->connections[i]));
        onConnectionFound(connection);
        free(connection);
    }
}

LDR_EXPORT void SelectConnection(void *core, int connectionId)
{
    ((Session *)core)->selectedConnection = connectionId;
}

LDR_EXPORT void GetFeatures(void *core, void *sessionCore, void (*onFeatureFound)(void *feature))
{
    Session *session = (Session *)sessionCore;
    int i;
    (void)core;
    if (!is_plugin(session, "FilePhone.plg") || onFeatureFound == NULL)
        return;
    for (i = 0; i < 4; i++)
        onFeatureFound(&session->features[i]);
}

LDR_EXPORT void *GetProperties(void *core)
{
    return &((Session *)core)->properties;
}

LDR_EXPORT void GetHelp(void *core, void *sessionCore, void (*onShowHelp)(const ldr_char16 *help))
{
    Session *session = (Session *)sessionCore;
    ldr_char16 *help;
    (void)core;
    if (!is_plugin(session, "FilePhone.plg") || onShowHelp == NULL)
        return;
    help = ldr_utf16_from_utf8("Each connection is a phone dump file (*.phone) of the stand-in phone folder. "
                               "Choose the model, then the dump to read.");
    onShowHelp(help);
    free(help);
}

/* Opens the chosen dump, checks the model and asks for the PIN the dump holds. */
LDR_EXPORT int Connect(void *core, void *sessionCore)
{
    Session *session = (Session *)sessionCore;
    const Record *model;
    const Record *pin;
    (void)core;

    if (!is_plugin(session, "FilePhone.plg"))
        return RESULT_FAILED;
    session->aborted = 0;
    if (session->connections == NULL)
        load_connections(session);
    if (session->selectedConnection < 0 || session->selectedConnection >= session->connectionCount)
    {
        set_status(session, "Connecting to the phone", "No phone is connected on the chosen connection.", "Choose one of the listed connections.");
        return RESULT_FAILED;
    }

    free_records(session->dump);
    session->dump = load_records(session->connections[session->selectedConnection]);
    if (session->dump == NULL)
    {
        set_status(session, "Connecting to the phone", "The phone dump cannot be read.", "Check the dump file.");
        return RESULT_FAILED;
    }

    progress(session, 0, "Connecting", file_name(session->connections[session->selectedConnection]));

    model = find_record(session->dump, "MODEL");
    if (model != NULL && session->selectedModel >= 0 && session->selectedModel < session->modelCount &&
        strcmp(field(model, 1), session->models[session->selectedModel]) != 0)
    {
        char text[STATUS_LENGTH];
        snprintf(text, sizeof(text), "The phone on this connection is a %s, not a %s.", field(model, 1), session->models[session->selectedModel]);
        set_status(session, "Connecting to the phone", text, "Choose the model of the connected phone.");
        return RESULT_FAILED;
    }

    pin = find_record(session->dump, "PIN");
    if (pin != NULL)
    {
        int tries = pin->count > 2 ? atoi(field(pin, 2)) : 3;
        while (tries > 0)
        {
            char buffer[PIN_BUFFER_LENGTH];
            memset(buffer, 0, sizeof(buffer));
            if (session->acquisitionEvents.RequestPin == NULL || session->acquisitionEvents.RequestPin(tries, buffer) != 1)
            {
                set_status(session, "Entering the PIN", "No PIN was entered.", "Enter the PIN of the phone's SIM card.");
                return RESULT_FAILED;
            }
            if (aborted(session))
                return RESULT_ABORTED;
            if (strcmp(buffer, field(pin, 1)) == 0)
                break;
            tries--;
        }
        if (tries == 0)
        {
            set_status(session, "Entering the PIN", "The PIN is wrong; no tries are left.", "Unblock the SIM card with its PUK.");
            return RESULT_FAILED;
        }
    }
    session->root = NULL;
    session->continued = 0;
    return RESULT_SUCCESS;
}

/* Sends the result of the acquisition, then closes the dump. */
LDR_EXPORT void Disconnect(void *core, void *sessionCore)
{
    Session *session = (Session *)sessionCore;
    (void)core;
    if (!is_plugin(session, "FilePhone.plg"))
        return;
    if (session->root != NULL && session->dump != NULL && session->acquisitionEvents.RequestAcquisitionResult != NULL)
    {
        const Record *device = find_record(session->dump, "DEVICE");
        char text[STATUS_LENGTH];
        ldr_char16 *caption;
        ldr_char16 *message;
        snprintf(text, sizeof(text), "%s was read from %s.", device != NULL ? field(device, 1) : "The phone",
                 file_name(session->connections[session->selectedConnection]));
        caption = ldr_utf16_from_utf8("Acquisition");
        message = ldr_utf16_from_utf8(text);
        session->acquisitionEvents.RequestAcquisitionResult(1, caption, message, 0);
        free(caption);
        free(message);
    }
    free_records(session->dump);
    session->dump = NULL;
}

/* ---- File phone: features ---- */

LDR_EXPORT void FeatureGetName(void *core, ldr_char16 *name)
{
    Feature *feature = (Feature *)core;
    copy_utf16(name, 1024, feature != NULL ? feature->name : "");
}

LDR_EXPORT int FeatureGetType(void *core)
{
    return core != NULL ? ((Feature *)core)->type : -1;
}

LDR_EXPORT int FeatureContinueAcquisition(void *core)
{
    return core != NULL ? ((Feature *)core)->canContinue : 0;
}

LDR_EXPORT void FeatureSetSelected(void *core, int selected)
{
    if (core != NULL)
        ((Feature *)core)->selected = selected;
}

LDR_EXPORT int FeatureGetSelected(void *core)
{
    return core != NULL ? ((Feature *)core)->selected : 0;
}

/* Adds the dump's records of this feature under the device node, made on first use. */
LDR_EXPORT int FeatureAcquire(void *core, void *sessionCore)
{
    Feature *feature = (Feature *)core;
    Session *session = (Session *)sessionCore;
    if (feature == NULL || session == NULL || session->dump == NULL)
    {
        if (session != NULL)
            set_status(session, "Acquiring", "The phone is not connected.", "Connect the phone first.");
        return RESULT_FAILED;
    }
    if (aborted(session))
        return RESULT_ABORTED;

    if (session->root == NULL)
    {
        const Record *device = find_record(session->dump, "DEVICE");
        const char *name = device != NULL ? field(device, 1) : file_name(session->connections[session->selectedConnection]);
        int i;
        if (!create_root(session, name))
        {
            set_status(session, feature->name, "The device node could not be created.", "Check that a case is open.");
            return RESULT_FAILED;
        }
        for (i = 0; i < session->dump->count; i++)
            if (is_record(&session->dump->records[i], "PROPERTY"))
                build_record(session, session->dump, &session->dump->records[i]);
    }
    return build_records(session, session->dump, feature->name, feature->name);
}

/* Resumes the next partial binary of the feature's records on the node the program hands in:
 * its present bytes are kept and the rest of the dump's data is written after them. */
LDR_EXPORT int FeatureContinueAcquire(void *core, void *sessionCore, BinaryCallbacks *callbacks)
{
    Feature *feature = (Feature *)core;
    Session *session = (Session *)sessionCore;
    const char *section = NULL;
    int partials = 0;
    int i;

    if (feature == NULL || session == NULL || session->dump == NULL || callbacks == NULL)
    {
        if (session != NULL)
            set_status(session, "Continuing the acquisition", "The phone is not connected.", "Connect the phone first.");
        return RESULT_FAILED;
    }

    for (i = 0; i < session->dump->count; i++)
    {
        const Record *record = &session->dump->records[i];
        if (is_record(record, "FEATURE"))
            section = field(record, 1);
        if (!is_record(record, "BINARY") || section == NULL || strcmp(section, feature->name) != 0 ||
            strncmp(field(record, 4), "partial=", 8) != 0)
            continue;
        if (partials++ < session->continued)
            continue;

        {
            long size = 0;
            unsigned char *data = binary_data(session->dump, field(record, 3), &size);
            unsigned char *present = NULL;
            long presentSize = 0;
            TransferStream *stream;
            int ok;

            if (data == NULL)
                break;
            stream = callbacks->GetReadStream(callbacks);
            if (stream != NULL)
            {
                presentSize = (long)stream->GetLength(stream);
                if (presentSize < 0 || presentSize > size)
                    presentSize = 0;
                present = (unsigned char *)malloc(presentSize + 1);
                {
                    long done = 0;
                    while (done < presentSize)
                    {
                        int read = 0;
                        if (stream->Read(stream, present + done, (int)(presentSize - done), &read) != 0 || read <= 0)
                            break;
                        done += read;
                    }
                    presentSize = done;
                }
                stream->Close(stream);
            }

            progress(session, 0, feature->name, field(record, 2));
            stream = callbacks->GetWriteStream(callbacks);
            ok = stream != NULL;
            if (ok)
            {
                ok = write_stream(stream, present != NULL ? present : data, presentSize) &&
                     write_stream(stream, data + presentSize, size - presentSize);
                stream->Close(stream);
            }
            free(present);
            free(data);
            if (!ok)
            {
                set_status(session, "Continuing the acquisition", "The rest of the file could not be written.", "Check the case.");
                return RESULT_FAILED;
            }
            set_property(callbacks, "[internal]PartialAcquisition", "0");
            session->continued++;
            progress(session, 100, feature->name, field(record, 2));
            return RESULT_SUCCESS;
        }
    }
    set_status(session, "Continuing the acquisition", "The phone holds no more data for this partial acquisition.", "The acquisition is already complete.");
    return RESULT_FAILED;
}

/* ---- Import plug-ins (backup, towers) and the SIM cloner ---- */

static char *request_path(Session *session, int target)
{
    ldr_char16 path[PATH_BUFFER_LENGTH];
    ldr_char16 name[PATH_BUFFER_LENGTH];
    ldr_char16 extension[PATH_BUFFER_LENGTH];
    int (*request)(ldr_char16 *, ldr_char16 *, ldr_char16 *) =
        target ? session->sourceEvents.RequestTargetPath : session->sourceEvents.RequestSourcePath;

    memset(path, 0, sizeof(path));
    memset(name, 0, sizeof(name));
    memset(extension, 0, sizeof(extension));
    if (request == NULL || request(path, name, extension) != 1 || name[0] == 0)
        return NULL;
    return native_path(name);
}

LDR_EXPORT int ImportGetFilter(void *core, ldr_char16 *filter)
{
    Session *session = (Session *)core;
    const char *text = "All files (*.*)|*.*";
    if (is_plugin(session, "BackupImport.plg"))
        text = "Stand-in backup (*.bak)|*.bak|All files (*.*)|*.*";
    else if (is_plugin(session, "TowerImport.plg"))
        text = "Tower and call files (*.csv;*.txt)|*.csv;*.txt|All files (*.*)|*.*";
    else if (is_plugin(session, "SimCloner.plg"))
        text = "SIM card (*.sim)|*.sim|All files (*.*)|*.*";
    copy_utf16(filter, 1024, text);
    return (int)strlen(text);
}

/* -- Towers -- */

/* The text between <tag ...> and </tag> after position start, or NULL. */
static char *xml_element(const char *xml, const char *tag, const char *attribute, const char **after)
{
    char open[128];
    char close[128];
    const char *p = xml;
    snprintf(open, sizeof(open), "<%s", tag);
    snprintf(close, sizeof(close), "</%s>", tag);
    while ((p = strstr(p, open)) != NULL)
    {
        const char *end = strchr(p, '>');
        const char *stop;
        char *text;
        size_t length;
        if (end == NULL)
            return NULL;
        if (attribute != NULL)
        {
            char wanted[128];
            snprintf(wanted, sizeof(wanted), "\"%s\"", attribute);
            if (strstr(p, wanted) == NULL || strstr(p, wanted) > end)
            {
                p = end;
                continue;
            }
        }
        if (end[-1] == '/')
            return duplicate("");
        stop = strstr(end + 1, close);
        if (stop == NULL)
            return NULL;
        length = (size_t)(stop - end - 1);
        text = (char *)malloc(length + 1);
        memcpy(text, end + 1, length);
        text[length] = 0;
        if (after != NULL)
            *after = stop;
        /* The only entity a path or date can carry here. */
        {
            char *amp;
            while ((amp = strstr(text, "&amp;")) != NULL)
                memmove(amp + 1, amp + 5, strlen(amp + 5) + 1);
        }
        return text;
    }
    return NULL;
}

/* A date of the grammar's fields (%Y %m %d %H %M %S, any separators) as one sortable number. */
static int parse_date(const char *grammar, const char *text, long long *value)
{
    int year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0;
    const char *g = grammar;
    const char *t = text;
    int fields = 0;

    while (*g)
    {
        if (*g == '%' && g[1])
        {
            int number = 0;
            int digits = 0;
            while (*t && (*t < '0' || *t > '9'))
                t++;
            while (*t >= '0' && *t <= '9')
            {
                number = number * 10 + (*t - '0');
                t++;
                digits++;
            }
            if (digits == 0)
                return 0;
            switch (g[1])
            {
                case 'Y': year = number; break;
                case 'y': year = 2000 + number; break;
                case 'm': month = number; break;
                case 'd': day = number; break;
                case 'H': hour = number; break;
                case 'M': minute = number; break;
                case 'S': second = number; break;
                default: break;
            }
            fields++;
            g += 2;
        }
        else
        {
            g++;
        }
    }
    *value = ((((year * 100LL + month) * 100 + day) * 100 + hour) * 100 + minute) * 100 + second;
    return fields > 0;
}

/* Splits a comma-separated line in place. */
static int split_csv(char *line, char **fields, int max)
{
    int n = 0;
    char *p = line;
    while (p != NULL && n < max)
    {
        char *comma = strchr(p, ',');
        if (comma != NULL)
            *comma = 0;
        while (*p == ' ')
            p++;
        fields[n++] = p;
        p = comma != NULL ? comma + 1 : NULL;
    }
    return n;
}

static int add_row(Session *session, int count, const char **values)
{
    ldr_char16 *values16[MAX_FIELDS];
    int i;
    int ok;
    for (i = 0; i < count; i++)
        values16[i] = ldr_utf16_from_utf8(values[i]);
    ok = session->table->AddRow(session->table, count, (const ldr_char16 **)values16) == 1;
    for (i = 0; i < count; i++)
        free(values16[i]);
    return ok;
}

static int create_table(Session *session, const char *name, int count, const char **columns)
{
    ldr_char16 *name16 = ldr_utf16_from_utf8(name);
    ldr_char16 *columns16[MAX_FIELDS];
    int i;
    int ok;
    for (i = 0; i < count; i++)
        columns16[i] = ldr_utf16_from_utf8(columns[i]);
    session->table = NULL;
    ok = session->root->CreateTable(session->root, name16, count, (const ldr_char16 **)columns16, &session->table) == 0;
    for (i = 0; i < count; i++)
        free(columns16[i]);
    free(name16);
    return ok && session->table != NULL;
}

static int import_towers(Session *session)
{
    char *xml = read_file(session->sourcePath, NULL);
    char *grammar = NULL, *towerPath = NULL, *callsPath = NULL, *begin = NULL, *end = NULL;
    char *towerText = NULL, *callsText = NULL;
    char **towers = NULL, **calls = NULL;
    int towerCount = 0, callCount = 0;
    long long beginValue = 0, endValue = 0;
    int window;
    int result = RESULT_FAILED;
    int i, j;

    if (xml == NULL)
    {
        set_status(session, "Importing towers", "The import description cannot be read.", "Choose the tower and call files again.");
        return RESULT_FAILED;
    }
    grammar = xml_element(xml, "DateTimeGrammar", NULL, NULL);
    towerPath = xml_element(xml, "File", "Tower", NULL);
    callsPath = xml_element(xml, "File", "Calls", NULL);
    begin = xml_element(xml, "begin", NULL, NULL);
    end = xml_element(xml, "end", NULL, NULL);
    free(xml);

    if (towerPath != NULL)
    {
        char *p;
        for (p = towerPath; *p; p++)
            if (*p == '\\')
                *p = '/';
        towerText = read_file(towerPath, NULL);
    }
    if (towerText == NULL)
    {
        set_status(session, "Importing towers", "The tower file cannot be read.", "Choose an existing tower file.");
        goto done;
    }
    towers = split_lines(towerText, &towerCount);

    if (callsPath != NULL && callsPath[0] != 0)
    {
        char *p;
        for (p = callsPath; *p; p++)
            if (*p == '\\')
                *p = '/';
        callsText = read_file(callsPath, NULL);
        if (callsText == NULL)
        {
            set_status(session, "Importing calls", "The calls file cannot be read.", "Choose an existing calls file.");
            goto done;
        }
        calls = split_lines(callsText, &callCount);
    }

    if (!create_root(session, "Towers"))
    {
        set_status(session, "Importing towers", "The device node could not be created.", "Check that a case is open.");
        goto done;
    }

    if (calls == NULL)
    {
        static const char *columns[4] = { "Cell ID", "Latitude", "Longitude", "Name" };
        if (!create_table(session, "Towers", 4, columns))
            goto failed_table;
        for (i = 0; i < towerCount; i++)
        {
            char *fields[8];
            const char *values[4];
            int n = split_csv(towers[i], fields, 8);
            for (j = 0; j < 4; j++)
                values[j] = j < n ? fields[j] : "";
            if (aborted(session))
            {
                result = RESULT_ABORTED;
                goto done;
            }
            if (!add_row(session, 4, values))
                goto failed_table;
            progress(session, (i + 1) * 100 / towerCount, "Towers", values[0]);
        }
    }
    else
    {
        static const char *columns[7] = { "Number", "Cell ID", "Date/Time", "Duration", "Latitude", "Longitude", "Tower" };
        char **towerFields = (char **)calloc(towerCount > 0 ? towerCount * 4 : 1, sizeof(char *));
        window = grammar != NULL && grammar[0] != 0 && begin != NULL && end != NULL &&
                 parse_date(grammar, begin, &beginValue) && parse_date(grammar, end, &endValue);
        for (i = 0; i < towerCount; i++)
        {
            char *fields[8];
            int n = split_csv(towers[i], fields, 8);
            for (j = 0; j < 4; j++)
                towerFields[i * 4 + j] = j < n ? fields[j] : "";
        }
        if (!create_table(session, "Calls", 7, columns))
        {
            free(towerFields);
            goto failed_table;
        }
        for (i = 0; i < callCount; i++)
        {
            char *fields[8];
            const char *values[7];
            long long when = 0;
            int n = split_csv(calls[i], fields, 8);
            if (aborted(session))
            {
                free(towerFields);
                result = RESULT_ABORTED;
                goto done;
            }
            if (n < 3)
                continue;
            if (window && (!parse_date(grammar, fields[2], &when) || when < beginValue || when > endValue))
                continue;
            values[0] = fields[0];
            values[1] = fields[1];
            values[2] = fields[2];
            values[3] = n > 3 ? fields[3] : "";
            values[4] = values[5] = values[6] = "";
            for (j = 0; j < towerCount; j++)
                if (strcmp(towerFields[j * 4], fields[1]) == 0)
                {
                    values[4] = towerFields[j * 4 + 1];
                    values[5] = towerFields[j * 4 + 2];
                    values[6] = towerFields[j * 4 + 3];
                    break;
                }
            if (!add_row(session, 7, values))
            {
                free(towerFields);
                goto failed_table;
            }
            progress(session, (i + 1) * 100 / callCount, "Calls", values[0]);
        }
        free(towerFields);
    }
    result = RESULT_SUCCESS;
    goto done;

failed_table:
    set_status(session, "Importing towers", "The table could not be added to the case.", "Check that a case is open.");
done:
    free(towers);
    free(calls);
    free(towerText);
    free(callsText);
    free(grammar);
    free(towerPath);
    free(callsPath);
    free(begin);
    free(end);
    return result;
}

/* -- SIM cards -- */

static int rewrite_tries(const char *path, int tries)
{
    char *text = read_file(path, NULL);
    FILE *file;
    char *line;
    int written = 0;
    if (text == NULL)
        return 0;
    file = fopen(path, "wb");
    if (file == NULL)
    {
        free(text);
        return 0;
    }
    line = text;
    while (line != NULL && *line)
    {
        char *end = strchr(line, '\n');
        if (end != NULL)
            *end = 0;
        if (strncmp(line, "TRIES\t", 6) == 0)
        {
            fprintf(file, "TRIES\t%d\n", tries);
            written = 1;
        }
        else if (line[0] != 0)
        {
            fprintf(file, "%s\n", line);
        }
        line = end != NULL ? end + 1 : NULL;
    }
    if (!written)
        fprintf(file, "TRIES\t%d\n", tries);
    fclose(file);
    free(text);
    return 1;
}

/* Opens the source card: the PIN is asked until it is right or the card has no tries left. */
static int open_sim(Session *session)
{
    const Record *pin = find_record(session->source, "PIN");
    const Record *triesRecord = find_record(session->source, "TRIES");
    int tries = triesRecord != NULL ? atoi(field(triesRecord, 1)) : 3;

    if (pin == NULL)
        return RESULT_SUCCESS;
    while (tries > 0)
    {
        char buffer[PIN_BUFFER_LENGTH];
        memset(buffer, 0, sizeof(buffer));
        if (session->sourceEvents.RequestPin == NULL || session->sourceEvents.RequestPin(tries, buffer) != 1)
        {
            set_status(session, "Reading the source card", "No PIN was entered.", "Enter the PIN of the source card.");
            return RESULT_FAILED;
        }
        if (aborted(session))
            return RESULT_ABORTED;
        if (strcmp(buffer, field(pin, 1)) == 0)
        {
            rewrite_tries(session->sourcePath, 3);
            return RESULT_SUCCESS;
        }
        tries--;
        rewrite_tries(session->sourcePath, tries);
    }
    set_status(session, "Reading the source card", "The PIN is wrong; the card is blocked.", "Unblock the source card with its PUK.");
    return RESULT_FAILED;
}

/* Writes the source card's data to the target card, keeping the target's own PIN and tries. */
static int clone_sim(Session *session)
{
    char *targetPath = request_path(session, 1);
    RecordFile *target;
    FILE *file;
    int i, j;

    if (targetPath == NULL || !is_file(targetPath))
    {
        set_status(session, "Writing the target card", "No target card is present.", "Insert a blank target card.");
        free(targetPath);
        return RESULT_FAILED;
    }
    target = load_records(targetPath);
    file = fopen(targetPath, "wb");
    if (file == NULL || target == NULL)
    {
        set_status(session, "Writing the target card", "The target card cannot be written.", "Check the target card.");
        if (file != NULL)
            fclose(file);
        free_records(target);
        free(targetPath);
        return RESULT_FAILED;
    }
    for (i = 0; i < target->count; i++)
    {
        const Record *record = &target->records[i];
        if (is_record(record, "PIN") || is_record(record, "TRIES"))
            for (j = 0; j < record->count; j++)
                fprintf(file, j + 1 < record->count ? "%s\t" : "%s\n", record->fields[j]);
    }
    for (i = 0; i < session->source->count; i++)
    {
        const Record *record = &session->source->records[i];
        if (is_record(record, "PIN") || is_record(record, "TRIES"))
            continue;
        for (j = 0; j < record->count; j++)
            fprintf(file, j + 1 < record->count ? "%s\t" : "%s\n", record->fields[j]);
        progress(session, (i + 1) * 100 / session->source->count, "Writing the target card", field(record, 0));
    }
    fclose(file);
    free_records(target);
    free(targetPath);
    return RESULT_SUCCESS;
}

LDR_EXPORT int ImportInitialize(void *core, void *sessionCore)
{
    Session *session = (Session *)sessionCore;
    (void)core;
    if (session == NULL || session->plugin == NULL)
        return RESULT_FAILED;
    session->aborted = 0;
    free(session->sourcePath);
    session->sourcePath = request_path(session, 0);
    if (session->sourcePath == NULL || !is_file(session->sourcePath))
    {
        set_status(session, "Opening the source", "The source file does not exist.", "Choose an existing file.");
        return RESULT_FAILED;
    }

    if (is_plugin(session, "TowerImport.plg"))
        return RESULT_SUCCESS;

    free_records(session->source);
    session->source = load_records(session->sourcePath);
    if (is_plugin(session, "SimCloner.plg"))
    {
        if (session->source == NULL)
        {
            set_status(session, "Reading the source card", "The source card cannot be read.", "Check the source card.");
            return RESULT_FAILED;
        }
        return open_sim(session);
    }
    if (session->source == NULL || session->source->count == 0 || !is_record(&session->source->records[0], "DEVICE"))
    {
        set_status(session, "Opening the backup", "The file is not a backup this plug-in can read.", "Choose a stand-in backup file (*.bak).");
        return RESULT_FAILED;
    }
    return RESULT_SUCCESS;
}

LDR_EXPORT int ImportExecute(void *core, void *sessionCore)
{
    Session *session = (Session *)sessionCore;
    (void)core;
    if (session == NULL || session->sourcePath == NULL)
        return RESULT_FAILED;
    if (aborted(session))
        return RESULT_ABORTED;
    if (is_plugin(session, "TowerImport.plg"))
        return import_towers(session);
    if (is_plugin(session, "SimCloner.plg"))
        return clone_sim(session);
    if (!create_root(session, field(&session->source->records[0], 1)))
    {
        set_status(session, "Importing the backup", "The device node could not be created.", "Check that a case is open.");
        return RESULT_FAILED;
    }
    return build_records(session, session->source, NULL, "Importing the backup");
}

LDR_EXPORT int ImportDeinitialize(void *core, void *sessionCore)
{
    Session *session = (Session *)sessionCore;
    (void)core;
    if (session == NULL)
        return RESULT_FAILED;
    free_records(session->source);
    session->source = NULL;
    return RESULT_SUCCESS;
}

/* ---- Stick ---- */

/* The records of one base of a stick file (lines after "BASE<tab>name" up to the next BASE). */
static RecordFile *load_stick_file_base(const char *stickPath, const char *baseName)
{
    RecordFile *file = load_records(stickPath);
    RecordFile *base;
    int inside = 0;
    int i, j;
    if (file == NULL)
        return NULL;
    base = (RecordFile *)calloc(1, sizeof(RecordFile));
    base->directory = duplicate(file->directory);
    base->records = (Record *)calloc(file->count > 0 ? file->count : 1, sizeof(Record));
    for (i = 0; i < file->count; i++)
    {
        Record *record = &file->records[i];
        if (is_record(record, "BASE"))
        {
            inside = strcmp(field(record, 1), baseName) == 0;
            continue;
        }
        if (inside)
        {
            base->records[base->count] = *record;
            for (j = 0; j < record->count; j++)
                record->fields[j] = NULL;
            base->count++;
        }
    }
    free_records(file);
    return base;
}

/* Removes one base from a stick file. */
static int delete_stick_file_base(const char *stickPath, const char *baseName)
{
    char *text = read_file(stickPath, NULL);
    FILE *file;
    char *line;
    int inside = 0;
    if (text == NULL)
        return 0;
    file = fopen(stickPath, "wb");
    if (file == NULL)
    {
        free(text);
        return 0;
    }
    line = text;
    while (line != NULL && *line)
    {
        char *end = strchr(line, '\n');
        if (end != NULL)
            *end = 0;
        if (end != NULL && end > line && end[-1] == '\r')
            end[-1] = 0;
        if (strncmp(line, "BASE\t", 5) == 0)
            inside = strcmp(line + 5, baseName) == 0;
        if (!inside)
            fprintf(file, "%s\n", line);
        line = end != NULL ? end + 1 : NULL;
    }
    fclose(file);
    free(text);
    return 1;
}

/* A base path is a "*.base" file of the stick, or "<file.stk>/<base name>". */
static RecordFile *load_base(const char *path)
{
    char *stick;
    RecordFile *base;
    if (is_file(path))
        return load_records(path);
    stick = parent_folder(path);
    base = is_file(stick) ? load_stick_file_base(stick, file_name(path)) : NULL;
    free(stick);
    return base;
}

LDR_EXPORT int StickInitialize(void *core, void *sessionCore)
{
    Session *session = (Session *)sessionCore;
    (void)core;
    if (!is_plugin(session, "Stick.plg"))
        return RESULT_FAILED;
    session->aborted = 0;
    return RESULT_SUCCESS;
}

LDR_EXPORT int StickAquare(void *core, void *sessionCore)
{
    Session *session = (Session *)sessionCore;
    char *path;
    RecordFile *base;
    const Record *device;
    int result;
    (void)core;

    if (!is_plugin(session, "Stick.plg"))
        return RESULT_FAILED;
    if (aborted(session))
        return RESULT_ABORTED;
    path = request_path(session, 0);
    base = path != NULL ? load_base(path) : NULL;
    if (base == NULL || base->count == 0)
    {
        set_status(session, "Importing the stick base", "The stick base cannot be read.", "Check the stick.");
        free_records(base);
        free(path);
        return RESULT_FAILED;
    }
    device = find_record(base, "DEVICE");
    if (!create_root(session, device != NULL ? field(device, 1) : file_name(path)))
    {
        set_status(session, "Importing the stick base", "The device node could not be created.", "Check that a case is open.");
        free_records(base);
        free(path);
        return RESULT_FAILED;
    }
    result = build_records(session, base, NULL, file_name(path));
    free_records(base);
    free(path);
    return result;
}

LDR_EXPORT int StickDelete(void *core, void *sessionCore)
{
    Session *session = (Session *)sessionCore;
    char *path;
    int ok = 0;
    (void)core;

    if (!is_plugin(session, "Stick.plg"))
        return RESULT_FAILED;
    if (aborted(session))
        return RESULT_ABORTED;
    path = request_path(session, 0);
    if (path != NULL)
    {
        if (is_file(path))
        {
            ok = unlink(path) == 0;
        }
        else
        {
            char *stick = parent_folder(path);
            ok = is_file(stick) && delete_stick_file_base(stick, file_name(path));
            free(stick);
        }
    }
    if (!ok)
    {
        set_status(session, "Erasing the stick base", "The stick base could not be erased.", "Check the stick.");
        free(path);
        return RESULT_FAILED;
    }
    progress(session, 100, "Erasing the stick base", file_name(path));
    free(path);
    return RESULT_SUCCESS;
}

LDR_EXPORT int StickDeinitialize(void *core, void *sessionCore)
{
    (void)core;
    (void)sessionCore;
    return RESULT_SUCCESS;
}

static void report_base(LdrStickBaseFoundCallback onStickBaseFound, const char *path)
{
    LdrStickBaseInfo info;
    /* A fresh copy: the caller's marshaller may free it. */
    info.Path = ldr_utf16_from_utf8(path);
    onStickBaseFound(info);
}

/* Bases of the stand-in stick (filePath NULL) or of a stick file. */
LDR_EXPORT void GetBaseInfoList(const ldr_char16 *pluginPath, const ldr_char16 *filePath, LdrStickBaseFoundCallback onStickBaseFound)
{
    char *plugin = native_path(pluginPath);
    const LdrHostedPlugin *hosted = plugin != NULL ? find_plugin(plugin) : NULL;
    int i;

    if (hosted == NULL || hosted->type != LDR_PLUGIN_CSI || onStickBaseFound == NULL)
    {
        free(plugin);
        return;
    }

    if (filePath == NULL || filePath[0] == 0)
    {
        Session session;
        char *folder;
        char **bases;
        int count;
        memset(&session, 0, sizeof(session));
        session.pluginFolder = parent_folder(plugin);
        folder = standin_folder(&session, "LDR_STANDIN_STICK", "StandIn/Stick");
        bases = list_files(folder, ".base", &count);
        for (i = 0; i < count; i++)
            report_base(onStickBaseFound, bases[i]);
        free_list(bases, count);
        free(folder);
        free(session.pluginFolder);
    }
    else
    {
        char *path = native_path(filePath);
        RecordFile *file = load_records(path);
        if (file != NULL)
        {
            for (i = 0; i < file->count; i++)
                if (is_record(&file->records[i], "BASE"))
                {
                    char *basePath = join_path(path, field(&file->records[i], 1));
                    report_base(onStickBaseFound, basePath);
                    free(basePath);
                }
            free_records(file);
        }
        free(path);
    }
    free(plugin);
}
