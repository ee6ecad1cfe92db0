/* Shared helpers of the native device stand-ins (see README.md). Not the makers' code. */
#ifndef STUB_COMMON_H
#define STUB_COMMON_H
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <stdint.h>
#include <jpeglib.h>

/* STUB_DEVICES lists the plugged stand-in devices, comma separated (unset: all are plugged). */
static int stub_plugged(const char *name)
{
    const char *list = getenv("STUB_DEVICES");
    size_t n = strlen(name);
    if (!list)
        return 1;
    for (const char *p = list; (p = strstr(p, name)) != NULL; p += n)
        if ((p == list || p[-1] == ',') && (p[n] == 0 || p[n] == ','))
            return 1;
    return 0;
}

/* Reads a whole file; returns NULL when it can't. */
static unsigned char *stub_read_file(const char *path, long *size)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    unsigned char *data;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    *size = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(*size + 1);
    if (fread(data, 1, *size, f) != (size_t)*size) { free(data); data = NULL; }
    else data[*size] = 0;
    fclose(f);
    return data;
}

/* Finds "key" in a firmware file's text ("FirmwareVersion=2.5" ...); copies its value. */
static int stub_find_value(const unsigned char *data, long size, const char *key, char *out, size_t outSize)
{
    size_t n = strlen(key);
    for (long i = 0; i + (long)n < size; i++)
        if (memcmp(data + i, key, n) == 0 && data[i + n] == '=') {
            size_t k = 0;
            for (i += n + 1; i < size && k + 1 < outSize && data[i] > ' '; i++)
                out[k++] = data[i];
            out[k] = 0;
            return 1;
        }
    return 0;
}

/* With STUB_STATE_DIR set, a device's state outlives the process: <dir>/<device>.state holds
   "key=value" lines. stub_state_get copies a value (returns 0 when absent). */
static int stub_state_get(const char *device, const char *key, char *out, size_t outSize)
{
    char path[1024];
    long size;
    unsigned char *data;
    int found;
    if (!getenv("STUB_STATE_DIR"))
        return 0;
    snprintf(path, sizeof(path), "%s/%s.state", getenv("STUB_STATE_DIR"), device);
    if (!(data = stub_read_file(path, &size)))
        return 0;
    found = stub_find_value(data, size, key, out, outSize);
    free(data);
    return found;
}

/* Stores one value (no white space in it) for stub_state_get, keeping the other keys. */
static void stub_state_set(const char *device, const char *key, const char *value)
{
    char path[1024], line[1024];
    long size = 0;
    unsigned char *data;
    FILE *f;
    size_t n = strlen(key);
    if (!getenv("STUB_STATE_DIR"))
        return;
    snprintf(path, sizeof(path), "%s/%s.state", getenv("STUB_STATE_DIR"), device);
    data = stub_read_file(path, &size);
    if (!(f = fopen(path, "wb"))) { free(data); return; }
    for (char *p = data ? strtok((char *)data, "\n") : NULL; p; p = strtok(NULL, "\n"))
        if (!(strncmp(p, key, n) == 0 && p[n] == '='))
            fprintf(f, "%s\n", p);
    snprintf(line, sizeof(line), "%s=%s\n", key, value);
    fputs(line, f);
    fclose(f);
    free(data);
}
/* Encodes an image as JPEG with the system's libjpeg (libjpeg-dev); space is JCS_RGB, JCS_EXT_BGR,
   JCS_EXT_BGRX, JCS_GRAYSCALE ... as the pixels lie, stride the bytes of a row. The caller frees *out. */
static void stub_jpeg_encode(const unsigned char *pixels, int width, int height, int stride, J_COLOR_SPACE space,
                             int quality, unsigned char **out, unsigned long *outSize)
{
    struct jpeg_compress_struct c;
    struct jpeg_error_mgr err;
    *out = NULL;
    *outSize = 0;
    c.err = jpeg_std_error(&err);
    jpeg_create_compress(&c);
    jpeg_mem_dest(&c, out, outSize);
    c.image_width = width;
    c.image_height = height;
    c.in_color_space = space;
    c.input_components = space == JCS_GRAYSCALE ? 1 : space == JCS_RGB || space == JCS_EXT_BGR ? 3 : 4;
    jpeg_set_defaults(&c);
    jpeg_set_quality(&c, quality, TRUE);
    jpeg_start_compress(&c, TRUE);
    while (c.next_scanline < c.image_height) {
        JSAMPROW row = (JSAMPROW)(pixels + (size_t)c.next_scanline * stride);
        jpeg_write_scanlines(&c, &row, 1);
    }
    jpeg_finish_compress(&c);
    jpeg_destroy_compress(&c);
}
#endif
