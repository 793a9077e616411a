/*
 * Keeps a bounded history of the most recent items in insertion order. Push appends an item, and
 * once the list holds the capacity given to the constructor it first drops the oldest item. Get
 * and Pop read items without removing them.
 */
using System;
using System.Collections.Generic;

namespace ObtaRa
{
    //Stack操作类型
    //push --元素入栈
    //pop  --返回最后一个元素
    //count --计算表的当前大小
    public class CMyStack<T>
    {
        //泛型集合，粗浅理解可以认为其是具有泛型类型的数组
        private List<T> _items = null;

        //记录此栈容量大小.也可以在push的时候动态增加其容量
        //_length为栈的最大值
        private int _length = 0;

        private String _filename;

        //指定集合的大小---这样效率会好点。
        public CMyStack(int length)
        {
            _items = new List<T>(length);
            _length = length;
        }

        public int count()
        {
            return _items.Count;
        }

        public void Push(T item)
        {
            //满了首先移除第一项再添加
            if (_items.Count == _length)
            {
                // Example: with capacity 3 holding a, b, c, pushing d removes a at index 0 and
                // leaves b, c, d.
                Remove(0);
            }

            //添加元素
            _items.Add(item);
        }

        public T Get(int itemAtPosition)
        {
            // An index at or beyond Count returns default(T) instead of throwing, and so does any
            // read on an empty list.
            if (_items.Count > 0 && itemAtPosition <= _items.Count - 1)
            {
                T item = _items[itemAtPosition];
                return item;
            }
            return default(T);
        }

        //返回最后一个元素（不移除）
        public T Pop()
        {
            if (_items.Count > 0)
            {
                // Returns the newest item, the one at index Count - 1.
                T item = _items[_items.Count - 1];
                return item;
            }
            return default(T);
        }

        //移除指定索引处的元素
        public void Remove(int itemAtPosition)
        {
            _items.RemoveAt(itemAtPosition);
        }

        //清除栈中所有元素
        public void Clear()
        {
            _items.Clear();
        }
    }
}
