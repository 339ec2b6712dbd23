/*
 * Pairs a position with an array of parameters and has no behaviour.
 */
using UnityEngine;

public class Fun{
    public uint position;
    public uint[] parameters;
}
