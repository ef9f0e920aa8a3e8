// Kernels of Diva's compute jobs (Diva.Compute.ContextCompute): histograms and the 3D filters of FeatureType.
// Volumes hold 8- or 16-bit values (bytes = 1 or 2, little endian), channels interleaved.

uint load(global const uchar* data, size_t i, int bytes)
{
    return bytes == 1 ? data[i] : (uint)data[2 * i] | ((uint)data[2 * i + 1] << 8);
}

void store(global uchar* data, size_t i, int bytes, float value)
{
    uint v = (uint)clamp(round(value), 0.0f, (float)((1 << (8 * bytes)) - 1));
    if (bytes == 1) data[i] = v;
    else { data[2 * i] = v & 255; data[2 * i + 1] = v >> 8; }
}

// 256 bins per channel, on the top 8 bits of the values.
kernel void histogram(global const uchar* data, int channels, int bytes, global uint* counts)
{
    size_t i = get_global_id(0);
    atomic_inc(&counts[(i % channels) * 256 + (load(data, i, bytes) >> (8 * bytes - 8))]);
}

// One work item per histogram of `bins` bins: log(1 + count) / log(1 + largest count).
kernel void normalize_log(global const uint* counts, int bins, global float* histogram)
{
    size_t h = get_global_id(0) * bins;
    uint largest = 0;
    for (int b = 0; b < bins; b++) largest = max(largest, counts[h + b]);
    for (int b = 0; b < bins; b++) histogram[h + b] = largest == 0 ? 0.0f : log(1.0f + counts[h + b]) / log(1.0f + largest);
}

// One filter of a FeatureType family over the cube of side 2 * radius + 1 around each voxel, edges clamped:
// 0 value, 1 minimum, 2 maximum, 3 mean, 4 standard deviation, 5 gaussian (sigma), 6 gradient magnitude (per
// axis, the difference of the two half cubes' means over the distance of their centres), 7 laplace (the six
// neighbours at distance radius), 8 value minus the gaussian blur, 9 median, 10 entropy (of the top 8 bits, in
// bits, 8 bits being the full range). The signed results (7, 8) are stored around the middle of the range.
#define AT(dx, dy, dz) (float)load(data, ((size_t)(clamp(z + (dz), 0, depth - 1) * height + clamp(y + (dy), 0, height - 1)) * width + clamp(x + (dx), 0, width - 1)) * channels + c, bytes)
#define WINDOW for (int dz = -radius; dz <= radius; dz++) for (int dy = -radius; dy <= radius; dy++) for (int dx = -radius; dx <= radius; dx++)

kernel void feature(global const uchar* data, int width, int height, int depth, int channels, int bytes,
                    int family, int radius, float sigma, global uchar* result)
{
    size_t i = get_global_id(0);
    int c = i % channels, v = i / channels;
    int x = v % width, y = v / width % height, z = v / (width * height);
    float top = (1 << (8 * bytes)) - 1, middle = 1 << (8 * bytes - 1), value = AT(0, 0, 0);
    float n = 0, low = top, high = 0, sum = 0, squares = 0, weights = 0, blur = 0, gx = 0, gy = 0, gz = 0;
    WINDOW
    {
        float s = AT(dx, dy, dz);
        n += 1; low = fmin(low, s); high = fmax(high, s); sum += s; squares += s * s;
        gx += sign((float)dx) * s; gy += sign((float)dy) * s; gz += sign((float)dz) * s;
        if (family == 5 || family == 8)
        {
            float w = exp(-(dx * dx + dy * dy + dz * dz) / (2 * sigma * sigma));
            weights += w; blur += w * s;
        }
    }
    float mean = sum / n, out = value;
    if (family == 1) out = low;
    else if (family == 2) out = high;
    else if (family == 3) out = mean;
    else if (family == 4) out = sqrt(fmax(squares / n - mean * mean, 0.0f));
    else if (family == 5) out = blur / weights;
    else if (family == 6) out = sqrt(gx * gx + gy * gy + gz * gz) / (n / (2 * radius + 1) * radius * (radius + 1));
    else if (family == 7) out = (AT(radius, 0, 0) + AT(-radius, 0, 0) + AT(0, radius, 0) + AT(0, -radius, 0) + AT(0, 0, radius) + AT(0, 0, -radius) - 6 * value) / (radius * radius) + middle;
    else if (family == 8) out = value - blur / weights + middle;
    else if (family == 9)
    {
        // The largest m with fewer than n / 2 values below it, found bit by bit.
        uint m = 0;
        for (int b = 8 * bytes - 1; b >= 0; b--)
        {
            uint candidate = m | (1u << b), below = 0;
            WINDOW below += AT(dx, dy, dz) < candidate;
            if (below <= (uint)n / 2) m = candidate;
        }
        out = m;
    }
    else if (family == 10)
    {
        uint bins[256];
        for (int b = 0; b < 256; b++) bins[b] = 0;
        WINDOW bins[(uint)AT(dx, dy, dz) >> (8 * bytes - 8)]++;
        float entropy = 0;
        for (int b = 0; b < 256; b++) if (bins[b] > 0) entropy -= bins[b] / n * log2(bins[b] / n);
        out = entropy / 8 * top;
    }
    store(result, i, bytes, out);
}
