/* Stand-in for ldr.dll, the program's native plug-in loader and licence check (loader part).
 *
 * The real loader checks the licence, trial and dongle, then loads the plug-in libraries of the
 * plug-in folder. This stand-in hosts its plug-ins itself (ldr_hosted_plugins below; their
 * sessions live in the other ldr*.c files), reports them through the PluginFound callback, and
 * then refuses the licence: InitializeLoader returns the registration-failed code, no key is
 * ever valid, no key is installed, and no trial or dongle state is reported. */
#include <stdlib.h>
#include <string.h>

#include "ldr.h"

#define LDR_EXPORT __attribute__((visibility("default")))

const LdrHostedPlugin ldr_hosted_plugins[] =
{
    { "FilePhone.plg", "File phone", "Reads a phone dump file of the stand-in format", "Stand-in", 1, LDR_PLUGIN_ACQUISITION },
    { "BackupImport.plg", "Backup import", "Imports a phone backup file of the stand-in format", "Stand-in", 2, LDR_PLUGIN_IMAGE },
    { "TowerImport.plg", "TowerImport", "Imports tower and call files", "Stand-in towers", 5, LDR_PLUGIN_IMAGE },
    { "Stick.plg", "Stand-in stick", "Reads the stick bases of a stand-in stick folder or .stk file", "Stand-in", 3, LDR_PLUGIN_CSI },
    { "SimCloner.plg", "Stand-in SIM cloner", "Clones a SIM card image of the stand-in format", "Stand-in", 4, LDR_PLUGIN_SIMCLONER },
};

const int ldr_hosted_plugin_count = (int)(sizeof(ldr_hosted_plugins) / sizeof(ldr_hosted_plugins[0]));

static const char ldr_license_text[] = "Unlicensed: stand-in loader, every licence is refused";

/* UTF-8 to newly allocated UTF-16 (malloc; the caller or the marshaller frees it). */
ldr_char16 *ldr_utf16_from_utf8(const char *text)
{
    size_t length = strlen(text);
    ldr_char16 *result = (ldr_char16 *)malloc((length + 1) * sizeof(ldr_char16));
    size_t out = 0;
    const unsigned char *p = (const unsigned char *)text;

    if (result == NULL)
        return NULL;

    while (*p)
    {
        uint32_t code;
        if (*p < 0x80)
        {
            code = *p++;
        }
        else if ((*p & 0xE0) == 0xC0 && p[1])
        {
            code = ((uint32_t)(p[0] & 0x1F) << 6) | (p[1] & 0x3F);
            p += 2;
        }
        else if ((*p & 0xF0) == 0xE0 && p[1] && p[2])
        {
            code = ((uint32_t)(p[0] & 0x0F) << 12) | ((uint32_t)(p[1] & 0x3F) << 6) | (p[2] & 0x3F);
            p += 3;
        }
        else if ((*p & 0xF8) == 0xF0 && p[1] && p[2] && p[3])
        {
            code = ((uint32_t)(p[0] & 0x07) << 18) | ((uint32_t)(p[1] & 0x3F) << 12) | ((uint32_t)(p[2] & 0x3F) << 6) | (p[3] & 0x3F);
            p += 4;
        }
        else
        {
            code = '?';
            p++;
        }

        if (code >= 0x10000)
        {
            /* A surrogate pair needs one more unit than the UTF-8 bytes counted. */
            ldr_char16 *grown = (ldr_char16 *)realloc(result, (length + 2) * sizeof(ldr_char16));
            if (grown == NULL)
            {
                free(result);
                return NULL;
            }
            result = grown;
            length++;
            code -= 0x10000;
            result[out++] = (ldr_char16)(0xD800 + (code >> 10));
            result[out++] = (ldr_char16)(0xDC00 + (code & 0x3FF));
        }
        else
        {
            result[out++] = (ldr_char16)code;
        }
    }
    result[out] = 0;
    return result;
}

/* UTF-16 to newly allocated UTF-8 (malloc). */
char *ldr_utf8_from_utf16(const ldr_char16 *text)
{
    size_t length = 0;
    size_t out = 0;
    size_t i;
    char *result;

    if (text == NULL)
        return NULL;
    while (text[length])
        length++;

    result = (char *)malloc(length * 4 + 1);
    if (result == NULL)
        return NULL;

    for (i = 0; i < length; i++)
    {
        uint32_t code = text[i];
        if (code >= 0xD800 && code < 0xDC00 && i + 1 < length && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
        {
            code = 0x10000 + ((code - 0xD800) << 10) + (text[i + 1] - 0xDC00);
            i++;
        }
        if (code < 0x80)
        {
            result[out++] = (char)code;
        }
        else if (code < 0x800)
        {
            result[out++] = (char)(0xC0 | (code >> 6));
            result[out++] = (char)(0x80 | (code & 0x3F));
        }
        else if (code < 0x10000)
        {
            result[out++] = (char)(0xE0 | (code >> 12));
            result[out++] = (char)(0x80 | ((code >> 6) & 0x3F));
            result[out++] = (char)(0x80 | (code & 0x3F));
        }
        else
        {
            result[out++] = (char)(0xF0 | (code >> 18));
            result[out++] = (char)(0x80 | ((code >> 12) & 0x3F));
            result[out++] = (char)(0x80 | ((code >> 6) & 0x3F));
            result[out++] = (char)(0x80 | (code & 0x3F));
        }
    }
    result[out] = 0;
    return result;
}

/* The plug-in folder joined with a plug-in's file name, as UTF-8. */
static char *ldr_plugin_path(const char *folder, const char *file)
{
    size_t folderLength = strlen(folder);
    char *path = (char *)malloc(folderLength + strlen(file) + 2);
    if (path == NULL)
        return NULL;
    strcpy(path, folder);
    if (folderLength > 0 && folder[folderLength - 1] != '/' && folder[folderLength - 1] != '\\')
        strcat(path, "/");
    strcat(path, file);
    return path;
}

/* Reports every hosted plug-in through onPluginFound, then refuses the licence. The strings
 * of each PluginInfo are fresh copies, since the caller's marshaller may free them. */
LDR_EXPORT int InitializeLoader(LdrVersion guiVersion, const ldr_char16 *pluginPath, int service,
                                LdrPluginFoundCallback onPluginFound, LdrLoaderEvents *events)
{
    char *folder = ldr_utf8_from_utf16(pluginPath);
    int i;

    (void)guiVersion;
    (void)service;
    (void)events;

    for (i = 0; i < ldr_hosted_plugin_count && onPluginFound != NULL; i++)
    {
        const LdrHostedPlugin *hosted = &ldr_hosted_plugins[i];
        char *path = ldr_plugin_path(folder != NULL ? folder : "", hosted->file);
        LdrPluginInfo info;

        info.Path = ldr_utf16_from_utf8(path != NULL ? path : hosted->file);
        info.Name = ldr_utf16_from_utf8(hosted->name);
        info.Description = ldr_utf16_from_utf8(hosted->description);
        info.Vendor = ldr_utf16_from_utf8(hosted->vendor);
        info.Id = hosted->id;
        info.Type = hosted->type;
        info.Loaded = 1;
        free(path);

        onPluginFound(info);
    }

    free(folder);
    return LDR_REGISTRATION_FAILED;
}

/* No licence kind, no build kind, and a licence line that says so. */
LDR_EXPORT void RegistrationLoader(LdrRegistration *reg)
{
    size_t i;

    if (reg == NULL)
        return;
    reg->License = 0;
    reg->Build = 0;
    for (i = 0; i + 1 < LDR_LICENSE_INFO_LENGTH && ldr_license_text[i]; i++)
        reg->LicenseInfo[i] = (ldr_char16)(unsigned char)ldr_license_text[i];
    reg->LicenseInfo[i] = 0;
}

LDR_EXPORT int DeinitializeLoader(void)
{
    return 0;
}

/* No key is valid. */
LDR_EXPORT int CheckRegistrationKeyLicense(const char *name, const char *company, const char *key)
{
    (void)name;
    (void)company;
    (void)key;
    return 0;
}

LDR_EXPORT int CheckRegistrationKeyLicenseCE(const unsigned char *key, int keyLength)
{
    (void)key;
    (void)keyLength;
    return 0;
}

/* Nothing is installed. */
LDR_EXPORT void InstallRegistrationKeyLicense(const char *name, const char *company, const char *key)
{
    (void)name;
    (void)company;
    (void)key;
}

LDR_EXPORT void InstallRegistrationKeyLicenseCE(const unsigned char *key, int keyLength)
{
    (void)key;
    (void)keyLength;
}

/* No hardware id file is made: the stand-in has no hardware binding. */
LDR_EXPORT int GenerateHardwareIDFile_CE(const ldr_char16 *path)
{
    (void)path;
    return 0;
}
