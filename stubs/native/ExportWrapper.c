/* Stand-in for ExportWrapper.dll (the native archiver behind Export all > archive, not shipped):
 * ArchiveExportStrategy hands it the archive path, the format and the number of items plus four
 * callbacks; BeginArchiving pulls every item (entry name, folder flag, data through the
 * Utils.TransferStream table of TransferStream.h) and writes the archive with libzip.
 * Format 1 is ZIP, the only one. BeginArchiving returns 0 on success.
 * Build: gcc -shared -fPIC -O2 -o libExportWrapper.so ExportWrapper.c -lzip */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <zip.h>

#include "TransferStream.h"

#define FORMAT_ZIP 1
#define PATH_BYTES 65536
#define CHUNK 65536

typedef uint16_t char16;

/* Layout of ArchiveExportStrategy.Functions. */
typedef struct Functions
{
    void (*GetItemPath)(unsigned int index, void *path, int size, int *writtenBytes);
    void (*GetItemSize)(unsigned int index, unsigned long long *size);
    void (*GetStream)(unsigned int index, void **inStream);
    void (*GetIsFolderInfo)(unsigned int index, int *isFolder);
} Functions;

enum
{
    ERROR_NONE = 0,
    ERROR_NOT_INITIALIZED = 1,
    ERROR_FORMAT = 2,
    ERROR_OPEN = 3,
    ERROR_ITEM = 4,
    ERROR_WRITE = 5,
    ERROR_MEMORY = 6
};

static char *archivePath_ = NULL;
static int formatID_ = 0;
static int itemCount_ = 0;
static Functions funcs_;
static zip_t *archive_ = NULL;

/* UTF-16 (up to a NUL or count units) to a new UTF-8 string. */
static char *Utf16ToUtf8(const char16 *text, size_t count)
{
    size_t i, length = 0;
    char *result = malloc(count * 3 + 1);
    if (result == NULL)
        return NULL;
    for (i = 0; i < count && text[i] != 0; i++)
    {
        uint32_t c = text[i];
        if (c >= 0xD800 && c <= 0xDBFF && i + 1 < count && text[i + 1] >= 0xDC00 && text[i + 1] <= 0xDFFF)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (text[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80)
            result[length++] = (char)c;
        else if (c < 0x800)
        {
            result[length++] = (char)(0xC0 | (c >> 6));
            result[length++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            result[length++] = (char)(0xE0 | (c >> 12));
            result[length++] = (char)(0x80 | ((c >> 6) & 0x3F));
            result[length++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            result[length++] = (char)(0xF0 | (c >> 18));
            result[length++] = (char)(0x80 | ((c >> 12) & 0x3F));
            result[length++] = (char)(0x80 | ((c >> 6) & 0x3F));
            result[length++] = (char)(0x80 | (c & 0x3F));
        }
    }
    result[length] = 0;
    return result;
}

static size_t Utf16Length(const char16 *text)
{
    size_t length = 0;
    while (text[length] != 0)
        length++;
    return length;
}

/* Entry names use '/' and are relative to the archive root. */
static char *EntryName(unsigned int index)
{
    char16 *buffer = calloc(PATH_BYTES / sizeof(char16) + 1, sizeof(char16));
    int written = 0;
    char *name, *start, *p;
    if (buffer == NULL)
        return NULL;
    funcs_.GetItemPath(index, buffer, PATH_BYTES, &written);
    if (written <= 0)
    {
        free(buffer);
        return NULL;
    }
    name = Utf16ToUtf8(buffer, (size_t)written / sizeof(char16));
    free(buffer);
    if (name == NULL)
        return NULL;
    for (p = name; *p; p++)
        if (*p == '\\')
            *p = '/';
    start = name;
    while (*start == '/')
        start++;
    memmove(name, start, strlen(start) + 1);
    return name;
}

/* Reads the whole stream, from its start, into a new buffer. */
static int ReadAll(TransferStream *stream, unsigned char **data, zip_uint64_t *length)
{
    size_t capacity = CHUNK, used = 0;
    int64_t position = 0;
    unsigned char *buffer;
    /* An item's stream may have been read before (e.g. hashed), so it is rewound first. */
    if (stream->Seek(stream, 0, 0, &position) != 0)
        return ERROR_ITEM;
    buffer = malloc(capacity);
    if (buffer == NULL)
        return ERROR_MEMORY;
    for (;;)
    {
        int read = 0;
        if (capacity - used < CHUNK)
        {
            unsigned char *bigger = realloc(buffer, capacity * 2);
            if (bigger == NULL)
            {
                free(buffer);
                return ERROR_MEMORY;
            }
            buffer = bigger;
            capacity *= 2;
        }
        if (stream->Read(stream, buffer + used, CHUNK, &read) != 0)
        {
            free(buffer);
            return ERROR_ITEM;
        }
        if (read <= 0)
            break;
        used += (size_t)read;
    }
    *data = buffer;
    *length = used;
    return ERROR_NONE;
}

void Initialize(const char16 *path, int formatID, int itemCount, Functions funcs)
{
    free(archivePath_);
    archivePath_ = Utf16ToUtf8(path, Utf16Length(path));
    formatID_ = formatID;
    itemCount_ = itemCount;
    funcs_ = funcs;
}

int BeginArchiving(void)
{
    int error = 0, i;
    if (archivePath_ == NULL)
        return ERROR_NOT_INITIALIZED;
    if (formatID_ != FORMAT_ZIP)
        return ERROR_FORMAT;

    archive_ = zip_open(archivePath_, ZIP_CREATE | ZIP_TRUNCATE, &error);
    if (archive_ == NULL)
        return ERROR_OPEN;

    for (i = 0; i < itemCount_; i++)
    {
        int isFolder = 0;
        char *name = EntryName((unsigned int)i);
        if (name == NULL)
        {
            zip_discard(archive_);
            archive_ = NULL;
            return ERROR_ITEM;
        }
        if (name[0] == 0)
        {
            /* The archive root itself. */
            free(name);
            continue;
        }
        funcs_.GetIsFolderInfo((unsigned int)i, &isFolder);
        if (isFolder)
        {
            /* A folder already added with a file inside it is no error. */
            zip_dir_add(archive_, name, ZIP_FL_ENC_UTF_8);
        }
        else
        {
            void *native = NULL;
            unsigned char *data = NULL;
            zip_uint64_t length = 0;
            zip_source_t *source;
            int result;

            funcs_.GetStream((unsigned int)i, &native);
            if (native == NULL)
            {
                free(name);
                zip_discard(archive_);
                archive_ = NULL;
                return ERROR_ITEM;
            }
            result = ReadAll((TransferStream *)native, &data, &length);
            if (result != ERROR_NONE)
            {
                free(name);
                zip_discard(archive_);
                archive_ = NULL;
                return result;
            }
            source = zip_source_buffer(archive_, data, length, 1);
            if (source == NULL || zip_file_add(archive_, name, source, ZIP_FL_OVERWRITE | ZIP_FL_ENC_UTF_8) < 0)
            {
                if (source != NULL)
                    zip_source_free(source);
                else
                    free(data);
                free(name);
                zip_discard(archive_);
                archive_ = NULL;
                return ERROR_WRITE;
            }
        }
        free(name);
    }

    if (zip_close(archive_) != 0)
    {
        zip_discard(archive_);
        archive_ = NULL;
        return ERROR_WRITE;
    }
    archive_ = NULL;
    return ERROR_NONE;
}

void EndArchiving(void)
{
    if (archive_ != NULL)
    {
        zip_discard(archive_);
        archive_ = NULL;
    }
    free(archivePath_);
    archivePath_ = NULL;
    itemCount_ = 0;
}
