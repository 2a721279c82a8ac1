/*
 * Holds a fixed table of text and integer data in one static array, plus three integer counts, and
 * runs no logic of its own. Column 0 of each row holds a string and columns 1 to 8 hold integers,
 * so AllSkills[i, j, 0] reads back as a string and AllSkills[i, j, k] with k from 1 to 8 reads
 * back as a boxed int.
 */
using UnityEngine;

public static class AllSkillInfo {
    /// <summary>
    /// These three counts are plain public static fields rather than constants, so any code can
    /// reassign them at run time and every later reader then sees the new value.
    /// </summary>
    public static int CutCharacterCount = 20;
    public static int CutCharacterCountLong = 32;
    public static int TitleCutCharacterCount = 27;
    /// <summary>
    /// A rectangular array sized [9, 5, 9]: nine outer blocks, five rows in each, nine values per
    /// row. Because it is rectangular, every block must list exactly five rows of exactly nine
    /// values or the initializer does not compile, so adding a column means adding it to all 45
    /// rows. Values are stored as object, so the integers are boxed and must be cast back, e.g.
    /// (int)AllSkills[0, 2, 4] gives 500, while casting column 0 to int throws. Pieces joined with
    /// + get no separator, so spaces inside the literals appear exactly as typed.
    /// </summary>
    public static object[,,] AllSkills =
    {   
        {
            {"Marked by \"7\" on its top,  " +
             "the car is taken during the" +
             "escape.",0,0,0,0,0,0,0,0},

            {"Increase the "+
             "money  robbed " +
             "by hitting   cars.",1,3,5,5,10,0,0,1},

            {"Increase the max HP " +
             "of the car.",1,5, 0, 500, 1000,3000,5000,0},

            {string.Empty,0,0,0,0,0,0,0,0},

            {string.Empty,2,3,4,5,6,0,0,0}
        },
        {
            {"Pass through the vehicles  " +
             "like a knight with         " +
             "excellent steering " +
             "abilities.",0,0,0,0,0,0,0,0},

            {"Lifting up the wheels of one    " +
             "side, accelerate to pass through" +
             "the vehicles as a shuttle.",0,0,0,0,0,0,0,0},

            {"Increase the max HP"+
             " of the car.",1,5, 0, 500, 1000, 3000,5000,0},

            {string.Empty,0,0,0,0,0,0,0,0},

            {string.Empty,2,3,4,5,6,0,0,0}
        },
        {
            {"With the power making your blood boil, the car" +
             " " +
             "can    jump high up to the sky!",0,0,0,0,0,0,0,0},

            {"Slide up on the " +
             "screen to take  " +
             "off. Crush small vehicles " +
             "when  landing down.",0,0,0,0,0,0,0,0},

            {"Crush all kinds of  vehicles " +
             "when " +
             "    " +
             "  landing down.",0,1,10,0,0,0,0,1},

            {"Increase the max HP of the car.",1,5, 0, 1000, 3000, 5000,10000,0},

            {string.Empty,3,4,5,6,7,0,0,0}
        },
        {
            {"You can never understand   " +
             "the aliens.",0,0,0,0,0,0,0,0},

            {"Slide up on the     " +
             "screen to fly high.",1,5,0,1000,3000,5000,10000,0},

            {"Crush all vehicles  " +
             "when landing.",0,1,50,0,0,0,0,1},

            {"Increase the max HP of the car.",1,5, 0, 1000, 3000, 5000,10000,0},

            {string.Empty,3,4,5,6,7,0,0,0}
        },
        {
            {"The accomplice of the " +
             "doom,keen to " +
             "destruction.",0,0,0,0,0,0,0,0},

            {"Ravage any kinds of small" +
             " cars " +
             " " +
             "from either side you wish.",0,0,0,0,0,0,0,0},

            {"Get more coins in " +
             "  robbery.",0,3,10,30,50,0,0,1},

            {"Increase the max HP of the car.",1,5, 0, 1000, 3000, 5000,10000,0},

            {string.Empty,4,5,6,7,8,0,0,0}
        },
        {
            {"A Lamborghini reformed by  aliens with unimaginable " +
             "  " +
             "acceleration and abilities.",0,0,0,0,0,0,0,0},

            {"An energy shield    " +
             "protects you from   " +
             "damage.",1,5,0,1000,3000,5000,10000,0},

            {"A meteor sprint can be started when " +
             "you accomplish high combos.",1,3,10,30,50,0,0,1},

            {"Increase the max HP of the car.",1,5, 0, 1000, 3000, 5000,10000,0},

            {string.Empty,3,4,5,6,7,0,0,0}
        },
        {
            {"The rider of demon.     " +
             "   Shuttles on " +
             "the earth just like a specter.",0,0,0,0,0,0,0,0},

            {"Just like a ghost   " +
             "shuttle in space.",1,5,0,1000,3000,5000,10000,0},

            {"Recover HP when     " +
             "reaching high combos",1,3,10,30,50,0,0,1},

            {"Increase the max HP of the car.",1,5, 0, 1000, 3000, 5000,10000,0},

            {string.Empty,4,5,6,7,8,0,0,0}
        },
        {
         {"Destroy anything on your   " +
          "way.",0,0,0,0,0,0,0,0},

            {"Crush anything on the earth.",0,0,0,0,0,0,0,0},

            {"Fire artillery of the greatest " +
             " " +
             "power to attack anything.",0,0,0,0,0,0,0,0},

            {"Ultra Defense and HP.",0,0,0,0,0,0,0,0},

            {string.Empty,15,15,15,15,15,0,0,0}
        },
        {
         {"Are you the one who will   " +
          "save the world?",0,0,0,0,0,0,0,0},

            {"Shoot forward a light saber.",0,0,0,0,0,0,0,0},

            {"Master the Flight mode and God " +
             " shield skills simultaneously, " +
             "  with a greater effect.",0,0,0,0,0,0,0,0},

            {"Absorbing the energy of the sun," +
             "release the power that can break" +
             "the old world.",0,0,0,0,0,0,0,0},

            {string.Empty,8,8,8,8,8,0,0,0}
        }
    };
}
