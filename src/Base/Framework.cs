/*
 * A small observer framework keyed by integer IDs. Model maps data IDs to Data objects, and View
 * maps mediator IDs to Mediators and also keeps an index from each data ID to the mediators
 * watching it, built from ObserveDataIDs once, at registration. Data.Notify goes through View to
 * call OnNotified on each watcher of its ID. In both maps a second registration under a taken ID
 * is ignored, and Init empties both.
 */
using System.Collections.Generic;

namespace Base
{
    //数据: Notify通知所有观察此数据ID的Mediator
    public class Data
    {
        public static int ID;

        protected int _id;

        public Data(int id)
        {
            _id = id;
        }

        virtual public int Id
        {
            get
            {
                return _id;
            }
        }

        virtual public void Notify()
        {
            // Goes through View even if this Data was never registered with Model; the ID alone
            // picks the observers.
            Framework.View.NotifyObservers(_id);
        }
    }

    //观察者
    public class Mediator
    {
        public static int ID;

        protected int _id;

        public Mediator(int id)
        {
            _id = id;
        }

        virtual public int Id
        {
            get
            {
                return _id;
            }
        }

        //观察的数据ID, 注册时读取
        virtual public List<int> ObserveDataIDs()
        {
            return new List<int>();
        }

        virtual public void OnNotified(int dataID)
        {
        }
    }

    public static class Framework
    {
        public static void Init()
        {
            Model.Clear();
            View.Clear();
        }

        public static class Model
        {
            private static Dictionary<int, Data> _datas = new Dictionary<int, Data>();

            public static void RegisterData(Data data)
            {
                // First registration wins: a second Data with the same ID is dropped, not swapped
                // in.
                if (null == data || _datas.ContainsKey(data.Id))
                {
                    return;
                }

                _datas[data.Id] = data;
            }

            public static Data GetData(int id)
            {
                Data data;
                _datas.TryGetValue(id, out data);
                return data;
            }

            internal static void Clear()
            {
                _datas.Clear();
            }
        }

        public static class View
        {
            private static Dictionary<int, Mediator> _mediators = new Dictionary<int, Mediator>();
            //数据ID -> 观察它的Mediator
            private static Dictionary<int, List<Mediator>> _observers = new Dictionary<int, List<Mediator>>();

            public static void RegisterMediator(Mediator mediator)
            {
                // A mediator whose ID is already taken is ignored entirely, observed IDs included.
                if (null == mediator || _mediators.ContainsKey(mediator.Id))
                {
                    return;
                }

                _mediators[mediator.Id] = mediator;

                // Read only here, so a mediator whose answer changes later keeps its original
                // subscriptions until it is unregistered.
                List<int> dataIDs = mediator.ObserveDataIDs();
                if (null == dataIDs)
                {
                    // A null list registers the mediator with no subscriptions.
                    return;
                }

                for (int i = 0; i < dataIDs.Count; i++)
                {
                    List<Mediator> observers;
                    if (!_observers.TryGetValue(dataIDs[i], out observers))
                    {
                        observers = new List<Mediator>();
                        _observers[dataIDs[i]] = observers;
                    }

                    // Duplicate IDs in the list, e.g. [3, 3], subscribe the mediator to data 3
                    // once, so it is notified once per Notify.
                    if (!observers.Contains(mediator))
                    {
                        observers.Add(mediator);
                    }
                }
            }

            public static void UnregisterMediator(int mediatorID)
            {
                Mediator mediator;
                if (!_mediators.TryGetValue(mediatorID, out mediator))
                {
                    return;
                }

                _mediators.Remove(mediatorID);
                // Scans every data ID's list; lists left empty stay in the index.
                foreach (List<Mediator> observers in _observers.Values)
                {
                    observers.Remove(mediator);
                }
            }

            internal static void NotifyObservers(int dataID)
            {
                List<Mediator> observers;
                if (!_observers.TryGetValue(dataID, out observers))
                {
                    return;
                }

                //回调中可能注册或注销Mediator
                Mediator[] targets = observers.ToArray();
                for (int i = 0; i < targets.Length; i++)
                {
                    Mediator mediator;
                    // Each target is checked against the live registry: one unregistered or
                    // replaced by an earlier callback in this pass is skipped, and one registered
                    // during the pass is not in the snapshot, so it waits for the next Notify.
                    if (_mediators.TryGetValue(targets[i].Id, out mediator) && mediator == targets[i])
                    {
                        mediator.OnNotified(dataID);
                    }
                }
            }

            internal static void Clear()
            {
                _mediators.Clear();
                _observers.Clear();
            }
        }
    }
}
