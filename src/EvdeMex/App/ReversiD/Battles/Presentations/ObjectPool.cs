/*
 * Keeps reusable objects in one list: the front part, up to _nextAvailableIndex, holds objects
 * that are handed out, and the rest holds idle ones. New hands out the first idle object. When
 * none is left and growth is allowed, New makes one through the synchronous or asynchronous
 * factory. Return moves a handed-out object into the idle part. Objects are parented under a
 * Container GameObject named after the label, and the optional delegates run once on creation, on
 * each return and on Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{

    public class ObjectPool<T> where T : class
    {
        public GameObject Container { get; private set; }

        /// <summary>
        /// Indices below _nextAvailableIndex are handed out and the rest are idle; New and Return
        /// both keep this split.
        /// </summary>
        private readonly List<T> _objects;
        private Func<int, T> _factoryMethod;
        private Action<int, Action<T>> _asyncFactoryMethod;
        private Action<T> _resetAction;
        private Action<T> _onetimeInitAction;
        private Action<T> _destroyAction;

        private int _nextAvailableIndex;
        /// <summary>
        /// Read by New only when no idle object is left; when it is false, New returns null instead
        /// of growing the pool.
        /// </summary>
        private bool _allowNewInstantiate = true;

        public ObjectPool(int initialBufferSize, string label,
            Func<int, T> factoryMethod,
            Action<T> resetAction = null,
            Action<T> onetimeInitAction = null,
            Action<T> destroyAction = null)
        {
            _allowNewInstantiate = true;
            _objects = new List<T>(initialBufferSize);

            _factoryMethod = factoryMethod;
            _resetAction = resetAction;
            _onetimeInitAction = onetimeInitAction;
            _destroyAction = destroyAction;

            CreateContainer(label);
        }

        public ObjectPool(int initialBufferSize, string label,
            bool allowNewInstantiate,
            Func<int, T> factoryMethod,
            Action<T> resetAction,
            Action<T> onetimeInitAction,
            Action<T> destroyAction)
        {
            _objects = new List<T>(initialBufferSize);

            _factoryMethod = factoryMethod;
            _resetAction = resetAction;
            _onetimeInitAction = onetimeInitAction;
            _destroyAction = destroyAction;
            CreateContainer(label);
            // Prebuilds objects by calling New, which can still grow here because the flag is
            // assigned only afterwards; ToList forces the lazy Select to run. A size of 3 makes
            // three objects, and ReturnAll then turns all of them idle.
            Enumerable.Range(1, initialBufferSize).Select(i => New()).ToList();
            ReturnAll();
            _allowNewInstantiate = allowNewInstantiate;
        }

        public ObjectPool(int initialBufferSize, string label,
            Action<int, Action<T>> asyncFactoryMethod,
            Action<T> resetAction = null,
            Action<T> onetimeInitAction = null,
            Action<T> destroyAction = null)
        {
            _allowNewInstantiate = true;
            _objects = new List<T>(initialBufferSize);

            _asyncFactoryMethod = asyncFactoryMethod;
            _resetAction = resetAction;
            _onetimeInitAction = onetimeInitAction;
            _destroyAction = destroyAction;

            CreateContainer(label);
        }

        public int Count
        {
            get
            {
                return _objects.Count;
            }
        }

        /// <summary>
        /// プールからオブジェクトを取り出す。  プール内オブジェクトが不足した場合、新たにインスタンスを生成する。
        /// </summary>
        /// <returns></returns>
        public T New()
        {
            if (_nextAvailableIndex < _objects.Count)
            {
                T tempObj = _objects[_nextAvailableIndex];
                _nextAvailableIndex++;
                return tempObj;
            }
            else if (!_allowNewInstantiate)
            {
                return null;
            }

            if (_factoryMethod != null)
            {
                // With no idle object left, the index equals Count, so AddPool's append lands
                // exactly at that index.
                return AddPool(_factoryMethod(_nextAvailableIndex));
            }
            else if (_asyncFactoryMethod != null)
            {
                // This path returns null even when the callback fires at once; the new object is
                // only reachable through a later New.
                _asyncFactoryMethod(_nextAvailableIndex, t =>
                {
                    AddPool(t);
                    _nextAvailableIndex--;
                });
            }
            return null;
        }

        private T AddPool(T t)
        {
            _objects.Add(t);
            // Counts the new object as handed out. For an async object that arrives late the
            // callback lowers the index again, so the object stays idle for the next New.
            _nextAvailableIndex++;
            if (_onetimeInitAction != null) _onetimeInitAction(t);
            SetHierarchy(t);
            return t;
        }

        /// <summary>
        /// プールにオブジェクトを戻す。
        /// </summary>
        /// <param name="t"></param>
        public void Return(T t)
        {
            if (t == null) return;
            if (!_objects.Contains(t)) return;
            // Skips null, objects from elsewhere and objects already idle, so a double return does
            // nothing.
            if (_objects.IndexOf(t) >= _nextAvailableIndex) return;

            SetHierarchy(t);

            // Removing and appending keeps handed-out objects contiguous at the front. For
            // example, [A,B,C,D] with index 3, returning B, gives [A,C,D,B] with index 2: A and C
            // stay out, while D and B are idle.
            _objects.Remove(t);
            _objects.Add(t);
            _nextAvailableIndex--;

            if (_resetAction != null)
                _resetAction(t);
        }

        /// <summary>
        /// Any T that is not a GameObject, Component or IGameObjectContainer is left where it is.
        /// </summary>
        public void SetHierarchy(T t)
        {
            GameObject gobj = t as GameObject;
            Component comp = t as Component;
            IGameObjectContainer container = t as IGameObjectContainer;
            if (gobj != null)
            {
                gobj.transform.SetParent(Container.transform);
            }
            else if (comp != null)
            {
                comp.gameObject.transform.parent = Container.transform;
            }
            else if (container != null)
            {
                container.Children.ForEach(child => child.transform.parent = Container.transform);
            }
        }

        /// <summary>
        /// プールの親オブジェクト
        /// </summary>
        /// <param name="label"></param>
        private void CreateContainer(string label)
        {
            if (Container != null) return;
            Container = new GameObject(string.Format("_objectPool <{0}>_", label));
        }

        /// <summary>
        /// 親オブジェクトを破棄
        /// </summary>
        private void DestroyContainer()
        {
            GameObject.Destroy(Container);
            Container = null;
        }

        /// <summary>
        /// すべてのオブジェクトを返却
        /// </summary>
        public void ReturnAll()
        {
            // Iterates a copy because Return reorders _objects; the reset action runs once per
            // handed-out object and skips idle ones.
            var cloneObjects = new List<T>(_objects);
            cloneObjects.ForEach(Return);
            _nextAvailableIndex = 0;
        }

        /// <summary>
        /// すべてのオブジェクトを破棄
        /// </summary>
        public void Destroy()
        {
            // After the delegates are cleared, New finds no object and no factory and returns
            // null.
            ReturnAll();

            if (_destroyAction != null) _objects.ForEach(_destroyAction);
            _objects.Clear();

            _factoryMethod = null;
            _asyncFactoryMethod = null;
            _resetAction = null;
            _onetimeInitAction = null;
            _destroyAction = null;

            DestroyContainer();
        }
    }
}
