/*
 * Stand-in for the Windows print spooler (winspool.drv) over CUPS, for running the program
 * under Mono on Linux. It is not the spooler: it holds only the functions that MainForm and
 * PrinterDataHelper call. Printers are the CUPS destinations; the driver name is the queue's
 * printer-make-and-model; each printer data value is kept as a DWORD in an option of that
 * destination (lpoptions -p NAME shows them), whatever its key name. Errors are Win32 codes,
 * handed to Marshal.GetLastWin32Error through errno. Strings are UTF-8, as Mono passes them.
 *
 * Build: gcc -shared -fPIC -o libwinspool.drv.so winspool.c -lcups
 */
#include <cups/cups.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_FILE_NOT_FOUND         2
#define ERROR_ACCESS_DENIED          5
#define ERROR_INVALID_DATA           13
#define ERROR_INVALID_PARAMETER      87
#define ERROR_INSUFFICIENT_BUFFER    122
#define ERROR_INVALID_LEVEL          124
#define ERROR_MORE_DATA              234
#define ERROR_INVALID_PRINTER_NAME   1801
#define REG_DWORD                    4

typedef int32_t BOOL;
typedef uint32_t DWORD;

/* PRINTER_INFO_2, field for field as MainForm declares it */
typedef struct {
    char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    void *pDevMode;
    char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    DWORD Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2;

/* The handle is the printer's name. */
BOOL OpenPrinterW(const char *name, void **printer, void *defaults)
{
    cups_dest_t *dest = name ? cupsGetNamedDest(CUPS_HTTP_DEFAULT, name, NULL) : NULL;
    if (dest == NULL) {
        errno = ERROR_INVALID_PRINTER_NAME;
        return 0;
    }
    cupsFreeDests(1, dest);
    *printer = strdup(name);
    return 1;
}

BOOL ClosePrinter(void *printer)
{
    free(printer);
    return 1;
}

/* First call with too small a buffer tells the size needed; the strings follow the struct. */
BOOL GetPrinterW(void *printer, int level, void *buffer, int size, int *needed)
{
    if (level != 2) {
        errno = ERROR_INVALID_LEVEL;
        return 0;
    }
    cups_dest_t *dest = cupsGetNamedDest(CUPS_HTTP_DEFAULT, printer, NULL);
    if (dest == NULL) {
        errno = ERROR_INVALID_PRINTER_NAME;
        return 0;
    }
    const char *driver = cupsGetOption("printer-make-and-model", dest->num_options, dest->options);
    if (driver == NULL)
        driver = "";
    size_t name_len = strlen(dest->name) + 1, driver_len = strlen(driver) + 1;
    *needed = (int)(sizeof(PRINTER_INFO_2) + name_len + driver_len);
    if (buffer == NULL || size < *needed) {
        cupsFreeDests(1, dest);
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    PRINTER_INFO_2 *info = buffer;
    memset(info, 0, sizeof *info);
    info->pPrinterName = memcpy((char *)(info + 1), dest->name, name_len);
    info->pDriverName = memcpy(info->pPrinterName + name_len, driver, driver_len);
    cupsFreeDests(1, dest);
    return 1;
}

DWORD GetPrinterDataExW(void *printer, const char *key, const char *value, DWORD *type,
                        unsigned char *data, DWORD size, DWORD *needed)
{
    cups_dest_t *dest = cupsGetNamedDest(CUPS_HTTP_DEFAULT, printer, NULL);
    if (dest == NULL)
        return ERROR_INVALID_PRINTER_NAME;
    const char *text = cupsGetOption(value, dest->num_options, dest->options);
    char *end = NULL;
    DWORD number = text ? (DWORD)strtoul(text, &end, 10) : 0;
    DWORD error = text == NULL ? ERROR_FILE_NOT_FOUND
                : (*text == '\0' || *end != '\0') ? ERROR_INVALID_DATA : 0;
    cupsFreeDests(1, dest);
    if (error)
        return error;
    *type = REG_DWORD;
    *needed = sizeof number;
    if (size < sizeof number)
        return ERROR_MORE_DATA;
    memcpy(data, &number, sizeof number);
    return 0;
}

DWORD SetPrinterDataExW(void *printer, const char *key, const char *value, DWORD type,
                        const unsigned char *data, DWORD size)
{
    if (type != REG_DWORD || size != sizeof(DWORD))
        return ERROR_INVALID_PARAMETER;
    DWORD number;
    memcpy(&number, data, sizeof number);
    char text[16];
    snprintf(text, sizeof text, "%u", number);

    cups_dest_t *dests;
    int count = cupsGetDests(&dests);
    cups_dest_t *dest = cupsGetDest(printer, NULL, count, dests);
    DWORD error = ERROR_INVALID_PRINTER_NAME;
    if (dest != NULL) {
        dest->num_options = cupsAddOption(value, text, dest->num_options, &dest->options);
        error = cupsSetDests2(CUPS_HTTP_DEFAULT, count, dests) == 0 ? 0 : ERROR_ACCESS_DENIED;
    }
    cupsFreeDests(count, dests);
    return error;
}
