/*
 * Base of every publisher here: each instance owns an ordered Observer list, and notify calls
 * onNotify on each non-null entry in order with the same ObEvent.
 */
using System;
using System.Collections.Generic;

namespace Solvenex
{
    /*事件中心*/
    public class Subject
    {
        public Subject()
        {
            observers = new List<Observer>();
        }
        /// <summary>
        /// Null entries are skipped, and only the last null index seen is removed after the pass,
        /// leaving any earlier null for a later call; Count is re-read each step, so an observer
        /// appended mid-pass is notified too.
        /// </summary>
        protected virtual void notify(ObEvent obEvent)//模型更新数据包时被调用
        {
            int removeIndex = -1;
            for (int i = 0; i < observers.Count; i++)
            {
                Observer ob = observers[i];
                if (null == ob)
                {
                    removeIndex = i;
                    continue;
                }
                ob.onNotify(obEvent);
            }
            if (removeIndex != -1)
            {
                observers.RemoveAt(removeIndex);
            }
        }

        public void addObserver(Observer observer)//控制器中绑定监听
        {
            if (observers.Contains(observer))
            {
                return;
            }
            observers.Add(observer);
            return;
        }

        /// <summary>
        /// Inserts at index when it is below Count, else appends: with three observers, index 0
        /// makes the new one notified first and index 7 puts it last; a duplicate keeps its old
        /// place, and a negative index makes Insert throw.
        /// </summary>
        public void addObserver(Observer observer, int index)//控制器中绑定监听
        {
            if (observers.Contains(observer))
            {
                return;
            }
            if (observers.Count > index)
            {
                observers.Insert(index, observer);
            }
            else
            {
                observers.Add(observer);
            }
            return;
        }

        public void removeObserver(Observer observer)
        {
            observers.Remove(observer);
            return;
        }

        public void clearObserver()
        {
            observers.Clear();
        }
        protected List<Observer> observers;
    }
}
