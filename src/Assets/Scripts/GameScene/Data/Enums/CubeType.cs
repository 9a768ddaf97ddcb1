/*
 * Lists every cube kind as an implicit integer counted from Apple = 0.
 */
using UnityEngine;

public enum CubeType
{
    Apple,
    Peach,
    Coconut,
    Grape,
    Strawberry,
    Lemon,
    Mango,

    /// <summary>
    /// The seven fruits repeat in the same order in each group, so AppleHBomb is 7, AppleVBomb 14
    /// and AppleSurroundBomb 21.
    /// </summary>
    AppleHBomb,
    PeachHBomb,
    CoconutHBomb,
    GrapeHBomb,
    StrawberryHBomb,
    LemonHBomb,
    MangoHBomb,
    
    AppleVBomb,
    PeachVBomb,
    CoconutVBomb,
    GrapeVBomb,
    StrawberryVBomb,
    LemonVBomb,
    MangoVBomb,

    AppleSurroundBomb,
    PeachSurroundBomb,
    CoconutSurroundBomb,
    GrapeSurroundBomb,
    StrawberrySurroundBomb,
    LemonSurroundBomb,
    MangoSurroundBomb,

    /// <summary>
    /// ColorBomb is 28, and inserting any member above shifts every later value.
    /// </summary>
    ColorBomb,

    DummyBomb,

    Block,
    Block2,
    Block3,
    Block4,
    BlastBlock,
    Chocolate,
    Cage,
    DoubleGel,
    Gel,
    BeachBall,
    ChocoMaker,

    CrossBomb,
    GrandCross,
    LargeSurroundBomb,
    ScreenBomb,

    CrossColor,
    DoubleColor,
}
