/*
 * Carries a pop-up's type string and an optional parameter list that is created on the first
 * addParams and released by destroy.
 */
using System.Collections;
using UnityEngine;

public struct PopUpData
{
    public string type;
    private ArrayList parameters;

    public void addParams(object data)
    {
        if (parameters == null)
            parameters = new ArrayList();

        parameters.Add(data);
    }

    public object getParams(int index)
    {
        return parameters[index];
    }

    public void destroy()
    {
        if (parameters != null)
        {
            parameters.Clear();
            parameters = null;
        }

        type = string.Empty;
    }
}
