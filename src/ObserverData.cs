/*
 * Value-type event record holding a type, a sender and a parameter list that is created on the
 * first addParams. Because this is a struct, a copy taken before that call keeps a null list.
 */
using System.Collections;
using NorlaNex;
using UnityEngine;

public struct ObserverData
{
    public string type;
    public Object sender;
    public ArrayList parameters;

    public void addParams(object data)
    {
        if (parameters == null)
            parameters = new ArrayList();
        parameters.Add(data);
    }

    public object getParams(int index)
    {
        if (parameters == null)
            Debug.Log("?????");
        return parameters[index];
    }

    public void destroy()
    {
    }

    public static ObserverData clone()
    {
        return new ObserverData();
    }
}
