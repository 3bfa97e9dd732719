/*
 * Holds a character's row, its previous level and a gem cost.
 */
using Big;

public class CharacterRetirement
{
    public long previousLevel;
    public BigDouble gemCost;
    public CharacterData characterData;
}
