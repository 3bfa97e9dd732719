/// <summary>A structure card (StructuresUI/StructureCard&lt;rarity|Locked&gt;) shown for a candidate building of a lot.</summary>
public interface ICardManager
{
    void Init(BuildingState state, LotState lotState);
}
