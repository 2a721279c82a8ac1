/*
 * A generic object pool that keeps free and busy lists. When no free element is left, it creates
 * new ones with the supplied factory. The optional WhenFree and WhenBusy callbacks run each time
 * an element moves into the matching list, which lets callers hide or show pooled objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lantevan.Base
{
    public class Pool<T>
    {
    
        public Pool(Func<T> newT)
        {
            _busy = new List<T>();
            _free = new List<T>();
            _newT = newT;
        }
    

        /// <summary>
        /// Set-only. Set it before IncreaseFreeElement if prefilled elements should also get the
        /// callback.
        /// </summary>
        public Action<T> WhenFree
        {
            set
            {
                _freeCallback = value;
            }
        }

        public Action<T> WhenBusy
        {
            set
            {
                _busyCallback = value;
            }
        }
    

        /// <summary>
        /// Creates count elements up front, and each one goes through the free callback.
        /// </summary>
        public void IncreaseFreeElement(int count)
        {
            for (int i = 0; i < count; i ++)
            {
                T t = _newT();
                _free.Add(t);
                if (_freeCallback != null)
                {
                    _freeCallback(t);
                }
            }
        }
    

        /// <summary>
        /// Takes the oldest free element (FIFO). If the free list is empty it creates a new one, so
        /// the pool grows without bound.
        /// </summary>
        public T GetFreeElement()
        {
            T t;
            if (_free.Count == 0)
            {
                t = _newT();
            }
            else
            {
                t = _free[0];
                // RemoveAt(0) shifts every remaining element down by one.
                _free.RemoveAt(0);
            }
            _busy.Add(t);

            if (_busyCallback != null)
            {
                _busyCallback(t);
            }

            return t;
        }
    
        public T GetFreeElementRandom()
        {
            T t;
            if (_free.Count == 0)
            {
                t = _newT();
            }
            else
            {
                // The integer Random.Range excludes its upper bound, so index stays between 0 and
                // Count - 1.
                int index = UnityEngine.Random.Range(0, _free.Count);
                t = _free[index];
                _free.RemoveAt(index);
            }
            
            _busy.Add(t);

            if (_busyCallback != null)
            {
                _busyCallback(t);
            }
            return t;
        }

        /// <summary>
        /// If t is not busy, Remove does nothing but t is still added to free. Freeing t twice
        /// therefore lists it twice.
        /// </summary>
        public void FreeElement(T t)
        {
            _busy.Remove(t);
            _free.Add(t);
            if (_freeCallback != null)
            {
                _freeCallback(t);
            }
        }
    

        /// <summary>
        /// The callbacks run over _busy before Clear empties it. Elements keep their busy order at
        /// the end of _free.
        /// </summary>
        public void FreeAll()
        {
            _free.AddRange(_busy);
            if (_freeCallback != null)
            {
                foreach (T t in _busy)
                {
                    _freeCallback(t);
                }
            }
            _busy.Clear();
        }
    

        /// <summary>
        /// Returns the live list, not a copy, so changing it changes the pool.
        /// </summary>
        public List<T> FreeList
        {
            get
            {
                return _free;
            }
        }
    

        public List<T> BusyList
        {
            get
            {
                return _busy;
            }
        }
    
        private List<T> _busy;
        private List<T> _free;
        private Func<T> _newT;
        private Action<T> _freeCallback;
        private Action<T> _busyCallback;
    }
}
