/*
 * Stores objects in reusable slots and hands out long ids: the high 32 bits are the slot index and
 * the low 32 bits are a serial taken at insertion. Removed slots are queued in FreeIds and reused
 * oldest first. The serial check lets Get and Remove reject an id whose slot now holds a newer
 * object. For example, adding a and b gives ids 1 and 0x100000002. After removing 1, adding c
 * reuses slot 0 with id 3, and Get(1) then returns null.
 */
using System;
using System.Collections.Generic;

namespace JALNEDOR.Unity
{
	internal sealed class IdContainer<T> : IDisposable where T:class
	{
		private List<T> Container = new List<T>();
		private List<int> FreeIds = new List<int>();
		private List<int> Serials = new List<int>();

		public long Add(T v)
		{
			int index = this.Container.Count;

			if (this.FreeIds.Count == 0)
			{
				this.Container.Add(v);
				this.Serials.Add(0);
			}
			else
			{
				index = this.FreeIds[0];
				this.FreeIds.RemoveAt(0);
				this.Container[index] = v;
			}

			this.serial++;
			if (this.serial == int.MaxValue)
			{
				this.serial = 0;
			}

			// Get and Remove check the serial half of the id against the slot's current serial.
			this.Serials[index] = this.serial;
			return ((long)index << 32) | (uint)serial;
		}

		public int Count
		{
			get
			{
				return this.Container.Count - this.FreeIds.Count;
			}
		}

		/// <summary>
		/// Returns the live backing list, including null entries for freed slots.
		/// </summary>
		public IList<T> GetAll()
		{
			return this.Container;
		}

		/// <summary>
		/// An id of 0 means none. An id whose serial does not match the slot's serial maps to none.
		/// </summary>
		public T Get(long id)
		{
			if (id == 0)
			{
				return default(T);
			}

			int index = (int)(id >> 32);
		
			if (index >= this.Container.Count)
			{
				return default(T);
			}
			if (this.Serials[index] != (int)(uint)id)
			{
				return default(T);
			}
			T t = this.Container[index];
			return t;
		}

		public void Dispose()
		{
			this.Clear();
		}

		private int serial = 0;

		public T Remove(long id)
		{
			if (id == 0)
			{
				return default(T);
			}

			int index = (int)(id >> 32);

			if (index >= this.Container.Count)
			{
				return default(T);
			}

			if (this.Serials[index] != (int)(uint)id)
			{
				return default(T);
			}

			T t = this.Container[index];
			// A slot that is already empty is not queued as free a second time.
			if (t != null)
			{
				this.Container[index] = default(T);
				this.FreeIds.Add(index);
			}
			return t;
		}

		public void Clear()
		{
			this.Container.Clear();
			this.FreeIds.Clear();
			this.Serials.Clear();
		}
	}
}
