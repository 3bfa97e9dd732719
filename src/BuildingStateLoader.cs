using System.Text.Json.Nodes;
using Zenject;

public class BuildingStateLoader
{
    [Inject] private PlayerData player;

    /// <summary>Lays a lot's JSON (LotState.toJSON) over target in place, the building resolved among the player's.</summary>
    public void parseLotState(JSONObject json, LotState target)
    {
        BaseDataConverterImpl.Fill(target, JsonNode.Parse(json.ToString()), player);
    }
}
