/*
 * Stand-in for LockHook.dll, the global low-level keyboard and mouse hook, which is not on this
 * machine. It is built by 002_RawInputLibrary's build with gcc into liblockhook.so and mapped to
 * "LockHook.dll" by RawInputLibrary.dll.config.
 *
 * Installing a hook remembers the window and process it is for; uninstalling forgets them. There is
 * no input here for it to hook, so it reports nothing to the window.
 */
#include <stdint.h>

typedef struct { int installed; void *window; uint32_t process_id; } HOOK;

static HOOK keyboard_hook;
static HOOK mouse_hook;

static int install(HOOK *hook, void *window, uint32_t process_id)
{
    hook->installed = 1;
    hook->window = window;
    hook->process_id = process_id;
    return 1;
}

/* Returns whether a hook was installed. */
static int uninstall(HOOK *hook)
{
    int was_installed = hook->installed;

    hook->installed = 0;
    hook->window = 0;
    hook->process_id = 0;
    return was_installed;
}

int InstallKeyboardHook(void *window, uint32_t process_id)
{
    return install(&keyboard_hook, window, process_id);
}

int UninstallKeyboardHook(void)
{
    return uninstall(&keyboard_hook);
}

int InstallMouseHook(void *window, uint32_t process_id)
{
    return install(&mouse_hook, window, process_id);
}

int UninstallMouseHook(void)
{
    return uninstall(&mouse_hook);
}
