/*
 * Holds a cross-promotion action type and target and exports them as a string dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class XPromoAction
{
    public string actionType;
    public string target;

    public XPromoAction(string a, string t)
    {
        actionType = a;
        target = t;
    }

    public Dictionary<string, string> asDictionary()
    {
        var result = new Dictionary<string, string>();
        // A null action type or target is stored as a null value, not rejected.
        try
        {
            result.Add("ActionType", this.actionType);
            result.Add("Target", this.target);
        }
        catch (System.Exception ex)
        {
            result.Add("Error", ex.Message);
        }

        return result;
    }
}
