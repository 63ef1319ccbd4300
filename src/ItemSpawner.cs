/*
 * StartSpawn clones each prefab under this object into outSpawner and returns an observable
 * emitting one Unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class ItemSpawner : MonoBehaviour
{
    [SerializeField] private List<GameObject> prefabs;
    public List<GameObject> outSpawner;

    public IObservable<Unit> StartSpawn()
    {
        outSpawner = prefabs.Select(x => Instantiate(x, transform)).ToList();
        return Observable.ReturnUnit();
    }
}
