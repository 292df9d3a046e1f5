/*
 * Stand-in for the Windows user32.dll SendMessage, as called by XPRadioButton (009) and
 * XPCheckBox (023) to hand a themed image list to a button (BCM_SETIMAGELIST). Those calls run
 * only when comctl32 reports version 6 or later, which the comctl32 stand-in never does; if one
 * is made, it answers as a window that does not handle the message: 0, nothing done.
 */
#include <stdint.h>

intptr_t SendMessage(void *hwnd, int32_t msg, intptr_t wparam, void *lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;
}
