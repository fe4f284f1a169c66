/*
 * Provides C++ standard-library style names over .NET lists. StdExtensions adds size, clear,
 * pop_back and push_back to arrays and List<T>, and std.vector<T> is a struct wrapping a List<T>
 * that is created on first write. TestFlight, PickingGroup and Stubs.prepareWithInvocationTarget
 * have empty bodies, so calling them has no effect.
 */
using System.Collections.Generic;
using cocos2d;
using System.Windows;
using System.Windows.Resources;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Phone.Marketplace;

public class TestFlight {
    internal static void takeOff(string p) {
        
    }

    internal static void setDeviceIdentifier(string p) {
        
    }
}

public class PickingGroup {
    public void registerPickingObject(PickingObject o) {

    }

    public void unregisterPickingObject(PickingObject o) {

    }

}

public static class Stubs {
    public static void prepareWithInvocationTarget(this UndoManager undo, object o) {
    }
}

public static class StdExtensions {


    public static int size<T>(this T[] list) {
        return list.Length;
    }

    public static int size<T>(this List<T> list) {
        return list.Count;
    }

    public static void clear<T>(this List<T> list) {
        list.Clear();
    }

    /// <summary>
    /// Popping an empty list does nothing instead of throwing.
    /// </summary>
    public static void pop_back<T>(this List<T> list) {
        if (list.Count == 0)
            return;
        list.RemoveAt(list.Count - 1);
    }

    public static void push_back<T>(this List<T> list, T value) {
        list.Add(value);
    }
}

namespace std {
    /// <summary>
    /// Being a struct, its copies share one List once the list exists. A copy taken while data is
    /// still null creates its own list on first write and does not see the other copy's elements.
    /// </summary>
    public struct vector<T> {
        List<T> data;

        /// <summary>
        /// Copies other's elements from begin up to but not including end; for begin 2 and end 5,
        /// that is indices 2, 3 and 4.
        /// </summary>
        public vector(vector<T> other, int begin, int end) {
            data = new List<T>();
            for (int i = 0; i < end - begin; i++) {
                data.Add(other[begin + i]);
            }
        }

        public void _cpp_destructor_() {
            clear();
        }

        public void insert(int location, vector<T> other, int begin, int end) {
            if (data == null)
                data = new List<T>();
            // location advances after each insert so the copied range keeps its order.
            for (int i = begin; i < end; i++) {
                data.Insert(location++, other[i]);
            }
        }

        public bool empty() {
            return data == null || data.Count == 0;
        }

        public int size() {
            if(data == null)
                return 0;
            return data.Count;
        }

        public void push_back(T t) {
            if (data == null)
                data = new List<T>();
            data.Add(t);
        }

        public void pop_back() {
            if (data != null && data.Count > 0)
                data.RemoveAt(data.Count - 1);
        }

        public void clear() {
            if (data != null)
                data.Clear();
        }

        /// <summary>
        /// Unlike push_back, insert and begin, the indexer does not create the list, so it needs
        /// the list to exist already.
        /// </summary>
        public T this[int i] {
            get {
                return data[i];
            }
            set {
                data[i] = value;
            }
        }
        
        /// <summary>
        /// Creates an empty list when needed, so the returned enumerator always has a list behind
        /// it.
        /// </summary>
        public List<T>.Enumerator begin() {
            if (data == null)
                data = new List<T>();
            return data.GetEnumerator();
        }

        void end() {

        }
    }
}
