/*
 * Byte flags; GameAndActor is 3, combining Game 1 and Actor 2.
 */
using System;

[System.FlagsAttribute]
public enum PropertyTypeFlag : byte
{
    None = 0,
    Game = 1,
    Actor = 2,
    GameAndActor = Game | Actor
};
