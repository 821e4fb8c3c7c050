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
    /// blocks holds four position sets: red, white, yellow, and spare positions with no HP (none
    /// here, since every block of a shape carries HP).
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
    /// from UnityEngine.Random so that a seeded wave builds the same shape again. Each mirrored
    /// pair gets one colour and the first pair is yellow. Every block is used: enemiesRequired gets
    /// the count of each colour, and minExtraHP is set so that the counts times minExtraHP * 10^i
    /// add up to hp. Width and depth are even, so no block lands on Arena's centre line.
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

        var sets = new[] { new List<Vector3>(), new List<Vector3>(), new List<Vector3>() };
        foreach (Vector3 cell in cells)
        {
            float roll = Random.value;
            int type = sets[2].Count == 0 || roll < 0.1f ? 2 : roll < 0.35f ? 1 : 0;
            sets[type].Add(cell);
            sets[type].Add(new Vector3(model.size.x - 1 - cell.x, cell.y, cell.z));
        }

        double units = 0;
        for (int i = 0; i < 3; i++)
        {
            enemiesRequired[i] = sets[i].Count;
            units += sets[i].Count * Math.Pow(10, i);
        }
        minExtraHP = hp / units;

        model.blocks = new[] { sets[0].ToArray(), sets[1].ToArray(), sets[2].ToArray(), new Vector3[0] };
        return model;
    }
}
