/*
 * Shuffles an array in place with the Fisher–Yates method, drawing every swap index from one
 * shared Random instance.
 */
using UnityEngine;
using GartaLin.Services;
using System;

public static class SystemExtenstions
{
    private static System.Random rng = new System.Random();

    public static void Shuffle<T>(this T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            int k = rng.Next(n);
            n--;
            T value = array[n];
            array[n] = array[k];
            array[k] = value;
        }
    }
}
