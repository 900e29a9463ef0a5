/* Stand-in for the native ldzip.dll (buffer and file compression): zlib deflate, each compressed
   buffer prefixed with its uncompressed length (4 bytes, little-endian). Built as libldzip.so,
   which Mono loads for DllImport("ldzip.dll"). */
#include <stdio.h>
#include <stdlib.h>
#include <zlib.h>

unsigned char *CompressData(const unsigned char *data, int *size)
{
    uLong n = (uLong)*size;
    uLongf out = compressBound(n);
    unsigned char *buf = malloc(out + 4);
    if (!buf) return NULL;
    buf[0] = n & 0xFF; buf[1] = (n >> 8) & 0xFF; buf[2] = (n >> 16) & 0xFF; buf[3] = (n >> 24) & 0xFF;
    if (compress2(buf + 4, &out, data, n, Z_BEST_COMPRESSION) != Z_OK) { free(buf); *size = 0; return NULL; }
    *size = (int)out + 4;
    return buf;
}

unsigned char *DecompressData(const unsigned char *data, int *size)
{
    if (*size < 4) { *size = 0; return NULL; }
    uLongf n = (uLongf)data[0] | ((uLongf)data[1] << 8) | ((uLongf)data[2] << 16) | ((uLongf)data[3] << 24);
    unsigned char *buf = malloc(n ? n : 1);
    if (!buf) return NULL;
    if (uncompress(buf, &n, data + 4, (uLong)(*size - 4)) != Z_OK) { free(buf); *size = 0; return NULL; }
    *size = (int)n;
    return buf;
}

void FreeResult(void *result)
{
    free(result);
}

/* Compresses fileIn into fileOut; nonzero on success, 0 on failure. */
unsigned int LDCompressFile(const char *fileIn, const char *fileOut)
{
    FILE *in = fopen(fileIn, "rb");
    if (!in) return 0;
    fseek(in, 0, SEEK_END);
    long len = ftell(in);
    fseek(in, 0, SEEK_SET);
    unsigned char *data = malloc(len ? len : 1);
    if (!data || fread(data, 1, len, in) != (size_t)len) { fclose(in); free(data); return 0; }
    fclose(in);
    int size = (int)len;
    unsigned char *compressed = CompressData(data, &size);
    free(data);
    if (!compressed) return 0;
    FILE *out = fopen(fileOut, "wb");
    if (!out) { free(compressed); return 0; }
    size_t written = fwrite(compressed, 1, size, out);
    fclose(out);
    free(compressed);
    return written == (size_t)size ? 1 : 0;
}
