using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Builds each wave's voxel shape in code and splits the wave's HP over its blocks.
/// </summary>
public static class VoxelLibrary
{
    /// <summary>
    /// Blocks sit on a unit grid inside size, at whole coordinates from 0, resting on y = 0.
    /// blocks holds four position sets: red, white, yellow, and spare positions with no HP.
    /// </summary>
    public class VoxelModel
    {
        public Vector3 size;
        public Vector3[][] blocks;
    }

    private static readonly Vector3[] DIRECTIONS =
    {
        new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0),
        new Vector3(0, -1, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1),
    };

    /// <summary>
    /// Grows a left-right mirrored shape of minSize to maxSize blocks from the bottom centre, drawn
    /// from UnityEngine.Random so that a seeded wave builds the same shape again. minExtraHP is the
    /// smallest power of ten (at least 1) for which the blocks that hp needs fit the shape: hp in
    /// those units, rounded, is split into yellow (100), white (10) and red (1) blocks. These
    /// counts go to enemiesRequired and take the cells from the bottom centre out, yellow first;
    /// the other cells are spare. Width and depth are even, so no block lands on Arena's centre line.
    /// </summary>
    public static VoxelModel GetVoxelModelForHP(double hp, int[] enemiesRequired, ref double minExtraHP, int minSize, int maxSize, int arenaIndex)
    {
        int halfWidth = maxSize > 60 ? 4 : 3;
        var model = new VoxelModel();
        model.size = new Vector3(halfWidth * 2, halfWidth * 2, 4);

        int pairs = Random.Range(minSize, maxSize + 1) / 2;
        var cells = new List<Vector3> { new Vector3(halfWidth - 1, 0, 1) };
        while (cells.Count < pairs)
        {
            Vector3 cell = cells[Random.Range(0, cells.Count)] + DIRECTIONS[Random.Range(0, DIRECTIONS.Length)];
            if (cell.x >= 0 && cell.x < halfWidth && cell.y >= 0 && cell.y < model.size.y && cell.z >= 0 && cell.z < model.size.z && !cells.Contains(cell))
            {
                cells.Add(cell);
            }
        }

        var all = new List<Vector3>();
        foreach (Vector3 cell in cells)
        {
            all.Add(cell);
            all.Add(new Vector3(model.size.x - 1 - cell.x, cell.y, cell.z));
        }

        int exponent = 0;
        double units = Math.Round(hp);
        while (Math.Floor(units / 100) + Math.Floor(units % 100 / 10) + units % 10 > all.Count)
        {
            units = Math.Round(hp / Math.Pow(10, ++exponent));
        }
        minExtraHP = Math.Pow(10, exponent);
        enemiesRequired[0] = (int)(units % 10);
        enemiesRequired[1] = (int)(units % 100 / 10);
        enemiesRequired[2] = (int)(units / 100);

        model.blocks = new Vector3[4][];
        int used = 0;
        for (int i = 2; i >= 0; i--)
        {
            model.blocks[i] = all.GetRange(used, enemiesRequired[i]).ToArray();
            used += enemiesRequired[i];
        }
        model.blocks[3] = all.GetRange(used, all.Count - used).ToArray();
        return model;
    }
}
