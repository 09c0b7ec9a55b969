/*
 * Stand-in for BTUtil.dll, the native library of the Bluetooth headset device, which can't be
 * had here. It exports the functions BluetoothSupport imports, with their calling shape: ANSI
 * names, 4-byte BOOL results, and the name and inquiry callbacks registered through
 * BTSetDeviceNameCB and BTSetInquiryCallback.
 *
 * The devices "in range" are read from the environment variable BTUTIL_DEVICES, names separated
 * by ';'. A search reports each of them and then completion; bonding and connecting succeed for
 * a name in range; disconnecting succeeds while a headset is connected.
 */
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
typedef void (*DeviceNameCallback)(char *name, int len);
typedef void (*InquiryCallback)(BOOL status);

static DeviceNameCallback nameCallback;
static InquiryCallback inquiryCallback;
static char connected[256];

static BOOL InRange(const char *name)
{
    const char *devices = getenv("BTUTIL_DEVICES");
    size_t len;

    if (devices == NULL || name == NULL || *name == '\0')
        return 0;
    len = strlen(name);
    while (*devices != '\0')
    {
        const char *end = strchr(devices, ';');
        size_t itemLen = end ? (size_t)(end - devices) : strlen(devices);
        if (itemLen == len && strncmp(devices, name, len) == 0)
            return 1;
        if (end == NULL)
            break;
        devices = end + 1;
    }
    return 0;
}

void BTSetDeviceNameCB(void *data, DeviceNameCallback func)
{
    (void)data;
    nameCallback = func;
}

void BTSetInquiryCallback(void *data, InquiryCallback func)
{
    (void)data;
    inquiryCallback = func;
}

/* Hands one name to the registered callback; the buffer is the caller's to free. */
void BTDeviceNameCallback(char *data, int memsize)
{
    if (nameCallback != NULL)
        nameCallback(data, memsize);
    else
        free(data);
}

void BTInqCallback(BOOL status)
{
    if (inquiryCallback != NULL)
        inquiryCallback(status);
}

BOOL SearchBTDevices(void)
{
    const char *devices = getenv("BTUTIL_DEVICES");

    while (devices != NULL && *devices != '\0')
    {
        const char *end = strchr(devices, ';');
        size_t itemLen = end ? (size_t)(end - devices) : strlen(devices);
        if (itemLen > 0)
        {
            /* malloc matches the caller's Marshal.FreeHGlobal here. */
            char *name = malloc(itemLen + 1);
            if (name == NULL)
                break;
            memcpy(name, devices, itemLen);
            name[itemLen] = '\0';
            BTDeviceNameCallback(name, (int)itemLen);
        }
        if (end == NULL)
            break;
        devices = end + 1;
    }
    BTInqCallback(1);
    return 1;
}

BOOL BondBTHeadset(const char *szHeadset, const char *szPin)
{
    (void)szPin;
    return InRange(szHeadset);
}

BOOL ConnectBTHeadset(const char *szHeadset)
{
    if (!InRange(szHeadset))
        return 0;
    strncpy(connected, szHeadset, sizeof(connected) - 1);
    return 1;
}

BOOL DisconnectBTHeadset(void)
{
    if (connected[0] == '\0')
        return 0;
    connected[0] = '\0';
    return 1;
}
