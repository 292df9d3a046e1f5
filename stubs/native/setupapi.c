/*
 * Stand-in for the Windows setupapi.dll, as called by FrontPanelDriver (020) to find the USB
 * front panel. It answers as Windows does on a machine without that device: the device
 * information set for the interface class is empty, so no interface is enumerated and the
 * driver's own no-panel path runs (its USB thread ends at once).
 */
#include <stdint.h>
#include <stddef.h>

/* The handle of the (always empty) device information set. */
static int empty_device_info_set;

void *SetupDiGetClassDevs(void *class_guid, void *enumerator, void *hwnd_parent, uint32_t flags)
{
    (void)class_guid; (void)enumerator; (void)hwnd_parent; (void)flags;
    return &empty_device_info_set;
}

/* FALSE: there is no interface at any index (ERROR_NO_MORE_ITEMS on Windows). */
int32_t SetupDiEnumDeviceInterfaces(void *device_info_set, void *device_info_data, void *interface_class_guid,
                                    uint32_t member_index, void *device_interface_data)
{
    (void)device_info_set; (void)device_info_data; (void)interface_class_guid; (void)member_index;
    (void)device_interface_data;
    return 0;
}

/* FALSE: with no interface there is no detail; the required size reported is 0. */
int32_t SetupDiGetDeviceInterfaceDetail(void *device_info_set, void *device_interface_data, void *detail_data,
                                        uint32_t detail_data_size, uint32_t *required_size, void *device_info_data)
{
    (void)device_info_set; (void)device_interface_data; (void)detail_data; (void)detail_data_size;
    (void)device_info_data;
    if (required_size != NULL)
        *required_size = 0;
    return 0;
}

/* TRUE: the empty set needs no freeing. */
intptr_t SetupDiDestroyDeviceInfoList(void *device_info_set)
{
    (void)device_info_set;
    return 1;
}
