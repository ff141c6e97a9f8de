using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.UGUI
{
	/// <summary>
	/// 無限スクロール: a row of ITEM_COUNT item views (components T on the children of this object,
	/// made when missing) recycled as the row scrolls, so that any index, negative ones too, can be
	/// shown. Setup gets each view ready once; updateItem is called with the index a view now shows.
	/// The scroll position is in items: Position 2.5 shows item 2 half gone and item 3 half in.
	/// </summary>
	public class InfiniteScroll : MonoBehaviour
	{
		public const int ITEM_COUNT = 3;

		[SerializeField]
		private float m_ItemWidth = 936f;

		private readonly List<Component> m_Items = new List<Component>();
		private Action<int, Component> m_UpdateItem;
		private int m_FirstIndex = int.MinValue;
		private float m_Position;

		/// <summary>
		/// Width of one item.
		/// </summary>
		public float ItemWidth
		{
			get { return m_ItemWidth; }
		}

		/// <summary>
		/// The scroll position in items; setting it shows the items around it.
		/// </summary>
		public float Position
		{
			get { return m_Position; }
			set
			{
				m_Position = value;
				Refresh();
			}
		}

		/// <summary>
		/// The index of the item nearest to the position.
		/// </summary>
		public int CurrentIndex
		{
			get { return Mathf.RoundToInt(m_Position); }
		}

		public void Setup<T>(Action<Component> setupItem, Action<int, Component> updateItem) where T : Component
		{
			m_UpdateItem = updateItem;
			m_Items.Clear();
			for (int i = 0; i < ITEM_COUNT; i++)
			{
				GameObject child = i < transform.childCount ? transform.GetChild(i).gameObject : null;
				if (child == null)
				{
					child = new GameObject("Item" + i);
					child.transform.SetParent(transform, false);
				}
				var item = child.GetComponent<T>();
				if (item == null)
				{
					item = child.AddComponent<T>();
				}
				if (setupItem != null)
				{
					setupItem(item);
				}
				m_Items.Add(item);
			}
			m_FirstIndex = int.MinValue;
			Refresh();
		}

		/// <summary>
		/// Shows the items from the one before the position to the one after it, each at its place.
		/// </summary>
		private void Refresh()
		{
			if (m_Items.Count == 0)
			{
				return;
			}
			int first = Mathf.FloorToInt(m_Position) - 1;
			for (int i = 0; i < m_Items.Count; i++)
			{
				int index = first + i;
				var item = m_Items[PositiveModulo(index, m_Items.Count)];
				item.transform.localPosition = new Vector3((index - m_Position) * m_ItemWidth, 0f, 0f);
				if (first != m_FirstIndex && m_UpdateItem != null)
				{
					item.gameObject.SetActive(true);
					m_UpdateItem(index, item);
				}
			}
			m_FirstIndex = first;
		}

		private static int PositiveModulo(int value, int max)
		{
			int result = value % max;
			return result < 0 ? result + max : result;
		}
	}
}
