/*
 * Wraps one clone of an arrow prefab, which is loaded from Resources and created at construction,
 * shows or hides it, and gives its IndicatorArrowInstance a target to point at. The two Enable
 * overloads differ: the one taking an id records the id and target for GetCurrentVolume and always
 * sets the target, while the other skips a null target and leaves the stored id as it was.
 */
using System;

namespace Diva.Scene.IndicatorArrow
{
    using UnityEngine;

    public class IndicatorArrow<T>
    {
        private T _id;
        private GameObject _prefab;
        private GameObject _gameobject;
        private GameObject _target;

        public IndicatorArrow()
        {
            _prefab = Resources.Load("Diva/Scene/VR/Assets/Prefabs/Indicator Arrow/Indicator Arrow", typeof(GameObject)) as GameObject;
            _gameobject = UnityEngine.Object.Instantiate(_prefab);
        }

        public void Enable(GameObject target)
        {
            _gameobject.SetActive(true);

            if (target != null)
            {
                _gameobject.GetComponent<IndicatorArrowInstance>().SetTarget(target);
            }
        }

        public void Enable(T id, GameObject target)
        {
            _id = id;
            _target = target;

            _gameobject.SetActive(true);
            _gameobject.GetComponent<IndicatorArrowInstance>().SetTarget(_target);
        }

        public void Disable()
        {
            _gameobject.SetActive(false);
        }

        public T GetCurrentVolume()
        {
            return _id;
        }

        public bool IsEnabled()
        {
            // Reports only this object's own active flag, so it stays true even when a parent is
            // hidden.
            return _gameobject.activeSelf;
        }
    }
}
