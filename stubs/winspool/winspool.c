/*
 * Stand-in for the Windows spooler (winspool.Drv): the RAW printing calls ThermalPrinter.cs makes.
 * Each printer is a file "<printer name>.prn" in the folder named by TELRINO_SPOOL_DIR; every
 * document's bytes are appended to it unchanged. Without that folder no printer opens.
 * Built by Telrino.Client.Printer's project with gcc as obj/libwinspool.Drv.so; a dllmap in Telrino.Client.Printer.dll.config
 * points Mono at it for "winspool.Drv".
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    const char *docName;
    const char *outputFile;
    const char *dataType;
} DOCINFOA;

typedef struct
{
    char path[4096];
    FILE *file;
} PRINTER;

int OpenPrinterA(const char *name, PRINTER **handle, long long defaults)
{
    const char *dir = getenv("TELRINO_SPOOL_DIR");
    FILE *probe;
    PRINTER *printer;
    *handle = NULL;
    if (dir == NULL || name == NULL || *name == 0)
        return 0;
    printer = calloc(1, sizeof(PRINTER));
    snprintf(printer->path, sizeof(printer->path), "%s/%s.prn", dir, name);
    /* The folder must exist: opening for append checks it without writing anything. */
    probe = fopen(printer->path, "ab");
    if (probe == NULL)
    {
        free(printer);
        return 0;
    }
    fclose(probe);
    *handle = printer;
    return 1;
}

int StartDocPrinterA(PRINTER *printer, int level, DOCINFOA *info)
{
    if (printer == NULL || level != 1 || info == NULL || info->dataType == NULL || strcmp(info->dataType, "RAW") != 0)
        return 0;
    printer->file = fopen(printer->path, "ab");
    return printer->file != NULL;
}

int StartPagePrinter(PRINTER *printer)
{
    return printer != NULL && printer->file != NULL;
}

int WritePrinter(PRINTER *printer, const void *bytes, int count, int *written)
{
    *written = 0;
    if (printer == NULL || printer->file == NULL || count < 0)
        return 0;
    *written = (int)fwrite(bytes, 1, (size_t)count, printer->file);
    return *written == count;
}

int EndPagePrinter(PRINTER *printer)
{
    return printer != NULL && printer->file != NULL;
}

int EndDocPrinter(PRINTER *printer)
{
    int ok;
    if (printer == NULL || printer->file == NULL)
        return 0;
    ok = fclose(printer->file) == 0;
    printer->file = NULL;
    return ok;
}

int ClosePrinter(PRINTER *printer)
{
    if (printer == NULL)
        return 0;
    if (printer->file != NULL)
        fclose(printer->file);
    free(printer);
    return 1;
}
