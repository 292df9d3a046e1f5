/*
 * Stand-in for the Windows comctl32.dll DllGetVersion, as called by XPRadioButton (009) and
 * XPCheckBox (023) to decide whether visual styles are available. It answers as Windows does
 * for a program without the common controls 6 manifest: version 5.82, so the controls keep
 * their plain (unthemed) drawing.
 */
#include <stdint.h>

typedef struct
{
    uint32_t cbSize;
    uint32_t dwMajorVersion;
    uint32_t dwMinorVersion;
    uint32_t dwBuildNumber;
    uint32_t dwPlatformID;
} DLLVERSIONINFO;

#define S_OK 0
#define E_INVALIDARG ((int32_t)0x80070057)
#define DLLVER_PLATFORM_NT 2

int32_t DllGetVersion(DLLVERSIONINFO *dvi)
{
    if (dvi == 0 || dvi->cbSize < sizeof(DLLVERSIONINFO))
        return E_INVALIDARG;
    dvi->dwMajorVersion = 5;
    dvi->dwMinorVersion = 82;
    dvi->dwBuildNumber = 0;
    dvi->dwPlatformID = DLLVER_PLATFORM_NT;
    return S_OK;
}
