/*
 * Keeps stored objects in a list and hands out the oldest first. When the list is empty, Get
 * clones the sample only if it is a GameObject; otherwise it returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool<T> where T : class
{
    private List<T> objects;
    private T sample;

    public ObjectPool(T sample)
    {
        this.sample = sample;
        objects = new List<T>();
    }

    public T Get()
    {
        T obj = null;
        if (objects.Count > 0)
        {
            obj = objects[0];
            objects.RemoveAt(0);
        }
        else
        {
            if (sample is GameObject)
            {
                return MonoBehaviour.Instantiate(sample as GameObject) as T;
            }
        }

        return obj;
    }

    public void Store(T source)
    {
        objects.Add(source);
    }
}
