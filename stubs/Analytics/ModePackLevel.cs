// Stands in for the analytics library's level descriptor (difficulty mode, world pack, level).
public class ModePackLevel
{
    /// <summary>"Normal", "Hard" or "Extrem".</summary>
    public string mode;
    /// <summary>World, from 1.</summary>
    public int pack;
    /// <summary>Level in the world, from 1.</summary>
    public int level;

    public ModePackLevel(string difficulty, int world1Based, int level1Based)
    {
        mode = difficulty;
        pack = world1Based;
        level = level1Based;
    }
}
