using System;
using UnityEngine;

/// <summary>Registers the four scenes in build order and plays the typed commands of standard input.</summary>
public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        TypedInput.Run(Scenes.All, Console.In);
    }
}
