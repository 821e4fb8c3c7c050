using System;

/// <summary>
/// Smooth 3D value noise: random values on the whole-number lattice, blended with a smoothstep.
/// </summary>
public static class Simplex
{
    /// <summary>
    /// A value in [0, 1] that changes smoothly with the position.
    /// </summary>
    public static float Noise(float x, float y, float z)
    {
        int xi = (int)Math.Floor(x);
        int yi = (int)Math.Floor(y);
        int zi = (int)Math.Floor(z);
        float fx = Smooth(x - xi);
        float fy = Smooth(y - yi);
        float fz = Smooth(z - zi);

        float noise = 0;
        for (int corner = 0; corner < 8; corner++)
        {
            int dx = corner & 1;
            int dy = (corner >> 1) & 1;
            int dz = corner >> 2;
            float weight = (dx == 1 ? fx : 1 - fx) * (dy == 1 ? fy : 1 - fy) * (dz == 1 ? fz : 1 - fz);
            noise += weight * Hash(xi + dx, yi + dy, zi + dz);
        }
        return noise;
    }

    private static float Smooth(float t)
    {
        return t * t * (3 - 2 * t);
    }

    /// <summary>
    /// A fixed pseudo-random value in [0, 1] for each lattice point.
    /// </summary>
    private static float Hash(int x, int y, int z)
    {
        int h = x * 374761393 + y * 668265263 + z * 1274126177;
        h = (h ^ (h >> 13)) * 1103515245;
        return ((h ^ (h >> 16)) & 0xffff) / 65535f;
    }
}
