using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Big;
using UniRx;

/// <summary>
/// Save data to and from JSON by public fields: reactive properties as their values, table rows
/// (Building, CharacterData) as their ids, BigDouble as [mantissa, exponent], enums by name.
/// </summary>
public class BaseDataConverterImpl
{
    public string ToJSON(BaseData data)
    {
        return Write(data).ToJsonString();
    }

    /// <summary>Lays the JSON over a new game, which keeps the table's buildings and characters the save lacks.</summary>
    public BaseData FromJSON(string json)
    {
        // The state lists are copied before Fill, because Fill clears and refills lists in place.
        PlayerData data = BaseDataFactory.NewGame(0);
        var buildings = data.BuildingStates.ToList();
        var characters = data.CharacterStates.ToList();
        // The id lookup uses data's states as they are now, so saved ids resolve against the new
        // game's rows.
        Fill(data, JsonNode.Parse(json), data);
        // Only rows the save lacks are added back, matched with ==, so saved states win.
        data.BuildingStates.AddRange(buildings.Where(b => !data.BuildingStates.Any(s => s.Building == b.Building)));
        data.CharacterStates.AddRange(characters.Where(c => !data.CharacterStates.Any(s => s.data == c.data)));
        return data;
    }

    public static JsonNode Write(object value)
    {
        Type reactive = reactiveBase(value?.GetType());
        // Order matters: string and IDictionary must come before IEnumerable, and Building and
        // CharacterData before the field dump.
        switch (value)
        {
            case null: return null;
            case Building b: return b.id;
            case CharacterData c: return c.id;
            // For example, a value with mantissa 1.5 and exponent 3 is written as [1.5, 3].
            case BigDouble d: return new JsonArray(d.mantissa, d.exponent);
            case string s: return s;
            // Written by name, so renaming an enum member makes Enum.Parse throw on older saves.
            case Enum e: return e.ToString();
            // Keys are written with ToString.
            case IDictionary dict: return new JsonObject(dict.Keys.Cast<object>().Select(k => KeyValuePair.Create(k.ToString(), Write(dict[k]))));
            case IEnumerable list: return new JsonArray(list.Cast<object>().Select(Write).ToArray());
        }
        if (reactive != null)
            return Write(reactive.GetProperty("Value").GetValue(value));
        if (value.GetType().IsPrimitive)
            return JsonSerializer.SerializeToNode(value, value.GetType());
        // Only public instance fields are written; properties and private fields are never saved.
        return new JsonObject(value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Select(f => KeyValuePair.Create(f.Name, Write(f.GetValue(value)))));
    }

    /// <summary>
    /// Sets target's fields named in json, in place (reactive properties get their Value set, so
    /// subscribers see it); Building and CharacterData ids are looked up in the states of player.
    /// </summary>
    public static void Fill(object target, JsonNode json, PlayerData player)
    {
        new Reader
        {
            buildings = player.BuildingStates.Select(b => b.Building).ToList(),
            characters = player.CharacterStates.Select(c => c.data).ToList()
        }.fill(target, json.AsObject());
    }

    private static Type reactiveBase(Type type)
    {
        // Walks base types, so classes derived from ReactiveProperty<T> count as reactive too.
        for (; type != null; type = type.BaseType)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ReactiveProperty<>))
                return type;
        }
        return null;
    }

    private class Reader
    {
        public List<Building> buildings;
        public List<CharacterData> characters;

        public void fill(object target, JsonObject json)
        {
            foreach (var kv in json)
            {
                // Unknown keys are skipped, because ?. short-circuits the whole call, including
                // field.FieldType.
                FieldInfo field = target.GetType().GetField(kv.Key);
                field?.SetValue(target, read(kv.Value, field.FieldType, field.GetValue(target)));
            }
        }

        private object read(JsonNode node, Type type, object into)
        {
            Type reactive = reactiveBase(type);
            if (reactive != null)
            {
                // An existing property is reused so its subscribers see the new Value. A new one
                // is created only when the field is null.
                into = into ?? Activator.CreateInstance(type);
                reactive.GetProperty("Value").SetValue(into, read(node, reactive.GetGenericArguments()[0], null));
                return into;
            }
            // Checked after the reactive case, so a null inside a property still goes through the
            // inner read.
            if (node == null)
                return null;
            if (type == typeof(Building))
                return buildings.First(b => b.id == (string)node);
            if (type == typeof(CharacterData))
                return characters.First(c => c.id == (int)node);
            if (type == typeof(BigDouble))
                return BigDouble.create((double)node[0], (long)node[1]);
            if (type.IsEnum)
                return Enum.Parse(type, (string)node);
            if (type == typeof(string) || type.IsPrimitive)
                return node.Deserialize(type);
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                // Always a new dictionary, filled with the JSON's string keys, so the key type
                // must accept a string.
                var dict = (IDictionary)Activator.CreateInstance(type);
                foreach (var kv in node.AsObject())
                    dict[kv.Key] = read(kv.Value, type.GetGenericArguments()[1], null);
                return dict;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                // An existing list is reused and cleared, so other holders of the list see the new
                // contents.
                var list = (IList)(into ?? Activator.CreateInstance(type));
                list.Clear();
                foreach (var item in node.AsArray())
                    list.Add(read(item, type.GetGenericArguments()[0], null));
                return list;
            }
            // A nested object already present is filled in place, so fields the JSON omits keep
            // their values.
            into = into ?? Activator.CreateInstance(type);
            fill(into, node.AsObject());
            return into;
        }
    }
}
