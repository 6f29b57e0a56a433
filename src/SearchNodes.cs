/*
 * Holds one node of a search result tree: child and grandchild lists, native pointers to linked
 * nodes and to the name, sector and size values, and display fields such as icons, check state and
 * dates. It has no methods. ChildrenDeep and GrandChildrenDeep return the same list objects as the
 * public fields, so a change made through either is shared.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.Management;
using System.Windows.Interop;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Automation;
using System.Timers;
using DalvoVel.Dialogs;

namespace DalvoVel
{
	public class SearchNodes
	{

		/// <summary>
		/// Both lists are created with the node, so the properties are never null unless a field is
		/// reassigned.
		/// </summary>
		public List<SearchNodes> _ChildrenDeep = new List<SearchNodes>();
		public List<SearchNodes> _GrandChildrenDeep = new List<SearchNodes>();
		public IntPtr selfaddress;
		public string Name;
		public bool IsSelected = false;
		public bool IsExpanded = false;

		public List<SearchNodes> ChildrenDeep
		{
			get { return _ChildrenDeep; }
		}
		public List<SearchNodes> GrandChildrenDeep
		{
			get { return _GrandChildrenDeep; }
		}
		public ulong ullSector { get; set; }
		public ulong ullSize { get; set; }
		/// <summary>
		/// A nullable bool, so the value can be true, false or null.
		/// </summary>
		public bool? IsChecked { get; set; }
		public Visibility IsVisibility { get; set; }
		public string fType { get; set; }
		public string path { get; set; }
		public ImageSource ListIconTemp { get; set; }
		public IntPtr pNext { get; set; }
		public IntPtr pChild { get; set; }
		public IntPtr pParent { get; set; }
		public IntPtr CurrentAddress { get; set; }
		public uint dwID { get; set; }
		public uint dwSelfNum { get; set; }
		public uint dwParentNum { get; set; }
		public IntPtr pwcName { get; set; }
		public ushort wCT { get; set; }
		public ushort wAT { get; set; }
		public byte bStatus { get; set; }
		public byte bMarked { get; set; }
		public byte bNameLength { get; set; }
		public ImageSource SystemIcon { get; set; }
		public int identity { get; set; }
		public string ModifiedDate { get; set; }
		public DateTime ActualDate { get; set; }
	}
}
