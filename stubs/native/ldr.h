/* Stand-in header for ldr.dll, the program's native plug-in loader and licence check
 * (src/GALRALIX/PluginManager/Loader.cs). Built with the other ldr*.c files into libldr.so,
 * which Mono loads for DllImport("ldr.dll"). Strings marked LPWStr on the managed side are
 * UTF-16 (ldr_char16); LPStr ones are plain char. */
#ifndef LDR_H
#define LDR_H

#include <stdint.h>

typedef uint16_t ldr_char16;

/* InitializeLoader results (Loader.cs): 0 or more = loaded, -1 = registration failed,
 * -2 = dongle failed, any other negative value = fatal. */
#define LDR_OK 0
#define LDR_REGISTRATION_FAILED (-1)
#define LDR_DONGLE_FAILED (-2)

/* Model.Data.PluginType */
#define LDR_PLUGIN_ACQUISITION 0
#define LDR_PLUGIN_CSI 1
#define LDR_PLUGIN_IMAGE 2
#define LDR_PLUGIN_SIMCLONER 3

/* GALRALIX.PluginManager.Version, passed by value. */
typedef struct
{
    int32_t Major;
    int32_t Minor;
    int32_t Build;
    int32_t Revision;
} LdrVersion;

/* GALRALIX.PluginManager.PluginInfo, passed by value to the PluginFound callback. */
typedef struct
{
    ldr_char16 *Path;
    ldr_char16 *Name;
    ldr_char16 *Description;
    ldr_char16 *Vendor;
    int32_t Id;
    int32_t Type;
    int32_t Loaded;
} LdrPluginInfo;

typedef void (*LdrPluginFoundCallback)(LdrPluginInfo info);

/* GALRALIX.PluginManager.LoaderInterop.LoaderInteropEvents: dongle and trial callbacks. */
typedef struct
{
    void (*RequestDongleWaitForm)(int32_t timerValue);
    void (*RequestDongleTick)(int32_t timerValue);
    void (*RequestDongleFail)(void);
    void (*RequestDongleAttached)(void);
    void (*RequestTrialState)(int32_t days, int32_t execs, int32_t regInfo, int32_t regState, int32_t trialState,
                              const ldr_char16 *hid, const ldr_char16 *name, const ldr_char16 *company);
    void (*RequestDongleTrialState)(int32_t days, int32_t execs, int32_t licenseDays, int32_t regInfo, int32_t regState,
                                    int32_t trialState, const ldr_char16 *hid, const ldr_char16 *name, const ldr_char16 *company);
} LdrLoaderEvents;

/* GALRALIX.PluginManager.Registration, filled by RegistrationLoader. */
#define LDR_LICENSE_INFO_LENGTH 256
typedef struct
{
    int32_t License; /* Registration.LicenseEnum: 0 None, 1 Trial, 2 Lite, 3 Full */
    int32_t Build;   /* Registration.BuildEnum: 0 None, 1 Free, 2 GSMDemo, 3 Lic, 4 KeyTime */
    ldr_char16 LicenseInfo[LDR_LICENSE_INFO_LENGTH];
} LdrRegistration;

/* A plug-in the stand-in hosts. The file name is joined to the plug-in folder to give the
 * PluginInfo.Path the program keeps and hands back to the session exports. */
typedef struct
{
    const char *file;
    const char *name;
    const char *description;
    const char *vendor;
    int32_t id;
    int32_t type;
} LdrHostedPlugin;

extern const LdrHostedPlugin ldr_hosted_plugins[];
extern const int ldr_hosted_plugin_count;

/* Helpers shared by the stand-in's files. */
ldr_char16 *ldr_utf16_from_utf8(const char *text);
char *ldr_utf8_from_utf16(const ldr_char16 *text);

#endif
