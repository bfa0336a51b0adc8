/*
 * Stand-in for the raw input and cursor calls of Windows' user32.dll, which is not on this machine.
 * It is built by 002_RawInputLibrary's build with gcc and mapped to "User32.dll", "user32.dll" and
 * "User32.Dll" by RawInputLibrary.dll.config. The cursor is only a remembered position.
 *
 * Its devices and its packets come from a plain text file that the person running it writes, named
 * by the environment variable USER32_STANDIN_FILE. One line a device or a packet; a line that
 * starts with '#' is a comment:
 *
 *   mouse    HANDLE BUTTONS NAME     a mouse with that many buttons
 *   keyboard HANDLE NAME
 *   hid      HANDLE NAME             another HID device; its vendor and product come from the name
 *   packet   DEVICE FLAGS BUTTONFLAGS BUTTONDATA X Y EXTRA
 *
 * Numbers may be decimal or 0x hexadecimal; X and Y may be negative. Registering a window for mouse
 * input queues one WM_INPUT message for it per packet line, in file order; PeekMessage hands them
 * out and GetRawInputData gives each one's RAWINPUT.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122

#define RIM_TYPEMOUSE 0
#define RIM_TYPEKEYBOARD 1
#define RIM_TYPEHID 2
#define RIDEV_REMOVE 0x00000001
#define RIDEV_INPUTSINK 0x00000100
#define RID_INPUT 0x10000003
#define RID_HEADER 0x10000005
#define RIDI_DEVICENAME 0x20000007
#define RIDI_DEVICEINFO 0x2000000b
#define WM_INPUT 0x00FF
#define PM_REMOVE 0x0001

typedef struct { uint16_t usUsagePage; uint16_t usUsage; uint32_t dwFlags; void *hwndTarget; } RAWINPUTDEVICE;
typedef struct { void *hDevice; uint32_t dwType; } RAWINPUTDEVICELIST;
typedef struct { uint32_t dwType; uint32_t dwSize; void *hDevice; uintptr_t wParam; } RAWINPUTHEADER;
typedef struct
{
    uint16_t usFlags;
    uint16_t padding;
    uint16_t usButtonFlags;
    uint16_t usButtonData;
    uint32_t ulRawButtons;
    int32_t lLastX;
    int32_t lLastY;
    uint32_t ulExtraInformation;
} RAWMOUSE;
typedef struct { RAWINPUTHEADER header; RAWMOUSE mouse; } RAWINPUT;
typedef struct
{
    uint32_t cbSize;
    uint32_t dwType;
    union
    {
        struct { uint32_t dwId; uint32_t dwNumberOfButtons; uint32_t dwSampleRate; int32_t fHasHorizontalWheel; } mouse;
        struct { uint32_t dwVendorId; uint32_t dwProductId; uint32_t dwVersionNumber; uint16_t usUsagePage; uint16_t usUsage; } hid;
        uint32_t keyboard[6];
    } u;
} RID_DEVICE_INFO;

/* The System.Windows.Forms.Message that the caller passes, in Mono's field order. */
typedef struct { int32_t msg; void *hwnd; intptr_t lParam; intptr_t wParam; intptr_t result; } MESSAGE;

typedef struct { uint32_t type; uintptr_t handle; int buttons; char name[512]; } DEVICE;

static DEVICE *devices;
static size_t device_count;
static RAWINPUT *packets;
static size_t packet_count;

static int32_t cursor_x, cursor_y;
static int mouse_registered;
static void *mouse_target;
static size_t next_message;

/* Reads the file named by USER32_STANDIN_FILE; with no file there are no devices and no packets. */
static void load(void)
{
    const char *path = getenv("USER32_STANDIN_FILE");
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[1024];

    device_count = 0;
    packet_count = 0;
    if (file == NULL)
        return;
    while (fgets(line, sizeof line, file))
    {
        char kind[16];
        char rest[600];
        int used = 0;

        if (line[strspn(line, " \t")] == '#')
            continue;
        if (sscanf(line, "%15s %n", kind, &used) != 1)
            continue;
        strncpy(rest, line + used, sizeof rest - 1);
        rest[sizeof rest - 1] = '\0';
        rest[strcspn(rest, "\r\n")] = '\0';

        if (strcmp(kind, "packet") == 0)
        {
            unsigned long long device;
            long flags, button_flags, button_data, x, y, extra;
            RAWINPUT *packet;

            if (sscanf(rest, "%lli %li %li %li %li %li %li", &device, &flags, &button_flags, &button_data, &x, &y, &extra) != 7)
                continue;
            packets = realloc(packets, (packet_count + 1) * sizeof *packets);
            packet = &packets[packet_count++];
            memset(packet, 0, sizeof *packet);
            packet->header.dwType = RIM_TYPEMOUSE;
            packet->header.dwSize = sizeof(RAWINPUT);
            packet->header.hDevice = (void *)(uintptr_t)device;
            packet->mouse.usFlags = (uint16_t)flags;
            packet->mouse.usButtonFlags = (uint16_t)button_flags;
            packet->mouse.usButtonData = (uint16_t)button_data;
            packet->mouse.lLastX = (int32_t)x;
            packet->mouse.lLastY = (int32_t)y;
            packet->mouse.ulExtraInformation = (uint32_t)extra;
        }
        else
        {
            DEVICE device;
            unsigned long long handle;
            int name_at = 0;

            memset(&device, 0, sizeof device);
            if (strcmp(kind, "mouse") == 0)
            {
                device.type = RIM_TYPEMOUSE;
                if (sscanf(rest, "%lli %i %n", &handle, &device.buttons, &name_at) < 2)
                    continue;
            }
            else if (strcmp(kind, "keyboard") == 0 || strcmp(kind, "hid") == 0)
            {
                device.type = kind[0] == 'k' ? RIM_TYPEKEYBOARD : RIM_TYPEHID;
                if (sscanf(rest, "%lli %n", &handle, &name_at) < 1)
                    continue;
            }
            else
                continue;
            device.handle = (uintptr_t)handle;
            strncpy(device.name, rest + name_at, sizeof device.name - 1);
            devices = realloc(devices, (device_count + 1) * sizeof *devices);
            devices[device_count++] = device;
        }
    }
    fclose(file);
}

static DEVICE *find_device(void *handle)
{
    for (size_t i = 0; i < device_count; i++)
    {
        if (devices[i].handle == (uintptr_t)handle)
            return &devices[i];
    }
    return NULL;
}

/* Reads the hexadecimal number that follows key in name, e.g. "VID_" in "HID#VID_046D&PID_C077". */
static uint32_t hex_after(const char *name, const char *key)
{
    const char *at = strstr(name, key);
    return at ? (uint32_t)strtoul(at + strlen(key), NULL, 16) : 0;
}

int RegisterRawInputDevices(const RAWINPUTDEVICE *devices_to_register, uint32_t count, uint32_t size)
{
    if (devices_to_register == NULL || count == 0 || size != sizeof(RAWINPUTDEVICE))
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    for (uint32_t i = 0; i < count; i++)
    {
        const RAWINPUTDEVICE *rid = &devices_to_register[i];

        /* REMOVE takes no window; INPUTSINK needs one. */
        if (((rid->dwFlags & RIDEV_REMOVE) && rid->hwndTarget != NULL) ||
            ((rid->dwFlags & RIDEV_INPUTSINK) && rid->hwndTarget == NULL))
        {
            errno = ERROR_INVALID_PARAMETER;
            return 0;
        }
    }
    for (uint32_t i = 0; i < count; i++)
    {
        const RAWINPUTDEVICE *rid = &devices_to_register[i];

        if (rid->usUsagePage != 0x01 || rid->usUsage != 0x02)
            continue;
        if (rid->dwFlags & RIDEV_REMOVE)
        {
            mouse_registered = 0;
            continue;
        }
        load();
        mouse_registered = 1;
        mouse_target = rid->hwndTarget;
        next_message = 0;
    }
    return 1;
}

uint32_t GetRawInputDeviceList(RAWINPUTDEVICELIST *list, uint32_t *count, uint32_t size)
{
    if (count == NULL || size != sizeof(RAWINPUTDEVICELIST))
    {
        errno = ERROR_INVALID_PARAMETER;
        return (uint32_t)-1;
    }
    load();
    if (list == NULL)
    {
        *count = (uint32_t)device_count;
        return 0;
    }
    if (*count < device_count)
    {
        *count = (uint32_t)device_count;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return (uint32_t)-1;
    }
    for (size_t i = 0; i < device_count; i++)
    {
        list[i].hDevice = (void *)devices[i].handle;
        list[i].dwType = devices[i].type;
    }
    return (uint32_t)device_count;
}

uint32_t GetRawInputDeviceInfoA(void *handle, uint32_t command, void *data, uint32_t *size)
{
    DEVICE *device = find_device(handle);
    uint32_t needed;

    if (device == NULL || size == NULL)
    {
        errno = ERROR_INVALID_HANDLE;
        return (uint32_t)-1;
    }
    if (command == RIDI_DEVICENAME)
        needed = (uint32_t)strlen(device->name) + 1;
    else if (command == RIDI_DEVICEINFO)
        needed = sizeof(RID_DEVICE_INFO);
    else
    {
        errno = ERROR_INVALID_PARAMETER;
        return (uint32_t)-1;
    }
    if (data == NULL)
    {
        *size = needed;
        return 0;
    }
    if (*size < needed)
    {
        *size = needed;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return (uint32_t)-1;
    }
    if (command == RIDI_DEVICENAME)
    {
        memcpy(data, device->name, needed);
        return needed;
    }

    RID_DEVICE_INFO *info = data;
    if (info->cbSize != sizeof(RID_DEVICE_INFO))
    {
        errno = ERROR_INVALID_PARAMETER;
        return (uint32_t)-1;
    }
    memset(&info->u, 0, sizeof info->u);
    info->dwType = device->type;
    if (device->type == RIM_TYPEMOUSE)
    {
        info->u.mouse.dwId = (uint32_t)device->handle;
        info->u.mouse.dwNumberOfButtons = device->buttons;
    }
    else if (device->type == RIM_TYPEHID)
    {
        info->u.hid.dwVendorId = hex_after(device->name, "VID_");
        info->u.hid.dwProductId = hex_after(device->name, "PID_");
    }
    return needed;
}

uint32_t GetRawInputData(void *raw_input, uint32_t command, void *data, uint32_t *size, uint32_t header_size)
{
    size_t index = (uintptr_t)raw_input - 1;
    uint32_t needed;

    if (size == NULL || header_size != sizeof(RAWINPUTHEADER) || (command != RID_INPUT && command != RID_HEADER))
    {
        errno = ERROR_INVALID_PARAMETER;
        return (uint32_t)-1;
    }
    if (raw_input == NULL || index >= packet_count)
    {
        errno = ERROR_INVALID_HANDLE;
        return (uint32_t)-1;
    }
    needed = command == RID_INPUT ? sizeof(RAWINPUT) : sizeof(RAWINPUTHEADER);
    if (data == NULL)
    {
        *size = needed;
        return 0;
    }
    if (*size < needed)
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return (uint32_t)-1;
    }
    memcpy(data, &packets[index], needed);
    return needed;
}

int PeekMessageA(MESSAGE *message, void *window, uint32_t filter_min, uint32_t filter_max, uint32_t remove)
{
    if (!mouse_registered || next_message >= packet_count)
        return 0;
    if (window != NULL && window != mouse_target)
        return 0;
    if ((filter_min != 0 || filter_max != 0) && (WM_INPUT < filter_min || WM_INPUT > filter_max))
        return 0;

    message->msg = WM_INPUT;
    message->hwnd = mouse_target;
    /* RIM_INPUT: the input came while the window was in the foreground. */
    message->wParam = 0;
    /* The HRAWINPUT is the packet's place in the file, counted from one. */
    message->lParam = (intptr_t)(next_message + 1);
    if (remove & PM_REMOVE)
        next_message++;
    return 1;
}

/* No message is ever sent here from another thread, so there is never a sender to release. */
int ReplyMessage(intptr_t result)
{
    (void)result;
    return 0;
}

int64_t SetCursorPos(int32_t x, int32_t y)
{
    cursor_x = x;
    cursor_y = y;
    return 1;
}

/* Gives the position the last SetCursorPos put the cursor at; (0, 0) before any. */
int GetCursorPos(int32_t *point)
{
    if (point == NULL)
        return 0;
    point[0] = cursor_x;
    point[1] = cursor_y;
    return 1;
}
