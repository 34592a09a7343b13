/* Stand-in for MagicDetect.dll, the program's native file type detector used by the sorter
 * (src/Detectors/SorterWrapper.cs). It hands the detection on to libmagic: GetFileInfo reads
 * the start of the stream through its TransferStream table, asks libmagic for the MIME type and
 * maps it onto a detection id of the table below (description, icon name, categories).
 * Category ids are those of Model.Data.Sorter.CategoryType: 1 Images, 2 Text, 3 HTML,
 * 4 Documents, 5 Audio, 6 Video, 7 Archives, 8 Executables, 9 Unknown; 0 ends a list.
 * Strings go out as UTF-16 into buffers of 300 characters (StringBuilder(300) on the C# side).
 * Build: gcc -shared -fPIC -o libMagicDetect.so MagicDetect.c -lmagic */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <magic.h>

#include "TransferStream.h"

#define MD_EXPORT __attribute__((visibility("default")))
#define MD_BUFFER 300
#define MD_SAMPLE (1024 * 1024)

enum
{
    CAT_END = 0,
    CAT_IMAGE = 1,
    CAT_TEXT = 2,
    CAT_HTML = 3,
    CAT_DOCUMENT = 4,
    CAT_AUDIO = 5,
    CAT_VIDEO = 6,
    CAT_ARCHIVE = 7,
    CAT_EXECUTABLE = 8,
    CAT_UNKNOWN = 9,
    CAT_COUNT = 9
};

static const char *category_names[CAT_COUNT + 1] =
{
    "", "Images", "Text", "HTML", "Documents", "Audio", "Video", "Archives", "Executables", "Unknown"
};

typedef struct
{
    const char *mime;        /* exact MIME type, or a prefix ending in '/' */
    const char *description;
    const char *icon;
    int categories[3];       /* up to two categories, 0-terminated */
} DetectType;

/* Id 0 is the unknown type; exact types come before the prefixes of their group. */
static const DetectType types[] =
{
    { "", "Unknown data", "Unknown.ico", { CAT_UNKNOWN, 0 } },
    { "image/jpeg", "JPEG image", "Image.ico", { CAT_IMAGE, 0 } },
    { "image/png", "PNG image", "Image.ico", { CAT_IMAGE, 0 } },
    { "image/gif", "GIF image", "Image.ico", { CAT_IMAGE, 0 } },
    { "image/bmp", "BMP image", "Image.ico", { CAT_IMAGE, 0 } },
    { "image/x-ms-bmp", "BMP image", "Image.ico", { CAT_IMAGE, 0 } },
    { "image/tiff", "TIFF image", "Image.ico", { CAT_IMAGE, 0 } },
    { "image/", "Image", "Image.ico", { CAT_IMAGE, 0 } },
    { "text/html", "HTML document", "Html.ico", { CAT_HTML, CAT_TEXT, 0 } },
    { "text/xml", "XML document", "Text.ico", { CAT_TEXT, 0 } },
    { "text/rtf", "RTF document", "Document.ico", { CAT_DOCUMENT, CAT_TEXT, 0 } },
    { "text/plain", "Plain text", "Text.ico", { CAT_TEXT, 0 } },
    { "text/", "Text", "Text.ico", { CAT_TEXT, 0 } },
    { "application/pdf", "PDF document", "Document.ico", { CAT_DOCUMENT, 0 } },
    { "application/msword", "Word document", "Document.ico", { CAT_DOCUMENT, 0 } },
    { "application/vnd.ms-excel", "Excel workbook", "Document.ico", { CAT_DOCUMENT, 0 } },
    { "application/vnd.ms-powerpoint", "PowerPoint presentation", "Document.ico", { CAT_DOCUMENT, 0 } },
    { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "Word document", "Document.ico", { CAT_DOCUMENT, 0 } },
    { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "Excel workbook", "Document.ico", { CAT_DOCUMENT, 0 } },
    { "application/vnd.openxmlformats-officedocument.presentationml.presentation", "PowerPoint presentation", "Document.ico", { CAT_DOCUMENT, 0 } },
    { "application/vnd.oasis.opendocument.", "OpenDocument file", "Document.ico", { CAT_DOCUMENT, 0 } },
    { "application/rtf", "RTF document", "Document.ico", { CAT_DOCUMENT, CAT_TEXT, 0 } },
    { "application/postscript", "PostScript document", "Document.ico", { CAT_DOCUMENT, 0 } },
    { "application/xml", "XML document", "Text.ico", { CAT_TEXT, 0 } },
    { "application/json", "JSON text", "Text.ico", { CAT_TEXT, 0 } },
    { "audio/", "Audio", "Tone.ico", { CAT_AUDIO, 0 } },
    { "video/", "Video", "Video.ico", { CAT_VIDEO, 0 } },
    { "application/zip", "ZIP archive", "Archive.ico", { CAT_ARCHIVE, 0 } },
    { "application/gzip", "GZIP archive", "Archive.ico", { CAT_ARCHIVE, 0 } },
    { "application/x-gzip", "GZIP archive", "Archive.ico", { CAT_ARCHIVE, 0 } },
    { "application/x-tar", "TAR archive", "Archive.ico", { CAT_ARCHIVE, 0 } },
    { "application/x-7z-compressed", "7-Zip archive", "Archive.ico", { CAT_ARCHIVE, 0 } },
    { "application/x-rar", "RAR archive", "Archive.ico", { CAT_ARCHIVE, 0 } },
    { "application/vnd.rar", "RAR archive", "Archive.ico", { CAT_ARCHIVE, 0 } },
    { "application/x-bzip2", "BZIP2 archive", "Archive.ico", { CAT_ARCHIVE, 0 } },
    { "application/x-xz", "XZ archive", "Archive.ico", { CAT_ARCHIVE, 0 } },
    { "application/java-archive", "Java archive", "Java.ico", { CAT_ARCHIVE, CAT_EXECUTABLE, 0 } },
    { "application/x-executable", "Executable", "Binary.ico", { CAT_EXECUTABLE, 0 } },
    { "application/x-sharedlib", "Shared library", "Binary.ico", { CAT_EXECUTABLE, 0 } },
    { "application/x-pie-executable", "Executable", "Binary.ico", { CAT_EXECUTABLE, 0 } },
    { "application/x-dosexec", "Windows executable", "Binary.ico", { CAT_EXECUTABLE, 0 } },
    { "application/vnd.microsoft.portable-executable", "Windows executable", "Binary.ico", { CAT_EXECUTABLE, 0 } },
};

static const int type_count = (int)(sizeof(types) / sizeof(types[0]));

static magic_t cookie = NULL;

static void put_utf16(uint16_t *target, const char *text)
{
    int i = 0;
    if (target == NULL)
        return;
    for (; text != NULL && text[i] != '\0' && i < MD_BUFFER - 1; i++)
        target[i] = (uint16_t)(unsigned char)text[i];
    target[i] = 0;
}

static int type_of_mime(const char *mime)
{
    int i;
    size_t length;
    if (mime == NULL)
        return 0;
    for (i = 1; i < type_count; i++)
    {
        length = strlen(types[i].mime);
        if (length > 0 && types[i].mime[length - 1] == '/' )
        {
            if (strncmp(mime, types[i].mime, length) == 0)
                return i;
        }
        else if (length > 0 && types[i].mime[length - 1] == '.')
        {
            if (strncmp(mime, types[i].mime, length) == 0)
                return i;
        }
        else if (strcmp(mime, types[i].mime) == 0)
        {
            return i;
        }
    }
    return 0;
}

MD_EXPORT int Initialize(void)
{
    if (cookie != NULL)
        return 0;
    cookie = magic_open(MAGIC_MIME_TYPE);
    if (cookie == NULL)
        return -1;
    if (magic_load(cookie, NULL) != 0)
    {
        magic_close(cookie);
        cookie = NULL;
        return -1;
    }
    return 0;
}

MD_EXPORT int Deinitialize(void)
{
    if (cookie != NULL)
    {
        magic_close(cookie);
        cookie = NULL;
    }
    return 0;
}

MD_EXPORT void GetDescriptionByID(int id, uint16_t *description)
{
    put_utf16(description, (id >= 0 && id < type_count) ? types[id].description : types[0].description);
}

MD_EXPORT int GetCategoryCount(void)
{
    return CAT_COUNT;
}

MD_EXPORT void GetCategoryName(int catId, uint16_t *name)
{
    put_utf16(name, (catId >= 1 && catId <= CAT_COUNT) ? category_names[catId] : "");
}

MD_EXPORT int IsGraphicsCategory(int catId)
{
    return catId == CAT_IMAGE ? 1 : 0;
}

MD_EXPORT void GetIconName(int detectId, uint16_t *iconName)
{
    put_utf16(iconName, (detectId >= 0 && detectId < type_count) ? types[detectId].icon : types[0].icon);
}

/* Detects the stream's type from its first megabyte; fills listOfIDs (room for 10) with the
 * type's categories followed by 0 and returns the detection id (0 = unknown). The stream is
 * read from its start and left where the reading ended. */
MD_EXPORT int GetFileInfo(TransferStream *stream, int *listOfIDs)
{
    unsigned char *buffer;
    int total = 0;
    int read = 0;
    int64_t position = 0;
    const char *mime = NULL;
    int id = 0;
    int i;

    listOfIDs[0] = CAT_UNKNOWN;
    listOfIDs[1] = CAT_END;
    if (stream == NULL || Initialize() != 0)
        return 0;

    buffer = (unsigned char *)malloc(MD_SAMPLE);
    if (buffer == NULL)
        return 0;
    stream->Seek(stream, 0, 0, &position);
    while (total < MD_SAMPLE)
    {
        read = 0;
        if (stream->Read(stream, buffer + total, MD_SAMPLE - total, &read) != 0 || read <= 0)
            break;
        total += read;
    }
    if (total > 0)
    {
        mime = magic_buffer(cookie, buffer, (size_t)total);
        id = type_of_mime(mime);
    }
    else
    {
        id = type_of_mime("application/x-empty");
    }
    free(buffer);

    for (i = 0; i < 2 && types[id].categories[i] != 0; i++)
        listOfIDs[i] = types[id].categories[i];
    listOfIDs[i] = CAT_END;
    return id;
}
