/*
 * Holds one named value in the data tree, together with its tree node, an optional preferred
 * renderer, an optional min and max range and the group that registered it. Reading Value
 * refreshes LastUsed. TriggerDataChanged notifies subscribers, which is how computed items learn
 * of changes; setting Value alone raises nothing. Adding and removing subscribers is synchronized,
 * and Dispose drops all subscribers.
 */
using System;
using System.Runtime.CompilerServices;



namespace LcdStudio.CoreInterfaces
{
	/// <summary>
	/// Stores a reference to a DatasSource.
	/// The value should always be read from here, 
	/// </summary>
	public class LcdDataItem : IDisposable
	{
		private string _Key;
		private string _TreeNode;
		private object _Value;
		private Type _PrefRenderer;
		private DateTime _LastUsed;

		private double _MinValue;
		private double _MaxValue;
		private bool _hasMinMax;

		private DataChanged onDataChanged = null;

		public event DataChanged OnDataChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onDataChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onDataChanged -= value;
			}
		}

		/// <summary>
		/// Handlers run on the caller's thread in subscription order, and a handler that throws
		/// stops the handlers after it.
		/// </summary>
		public void TriggerDataChanged()
		{
			DataChanged handlers = onDataChanged;
			if (handlers!=null)
				handlers(this);
		}

		/// <summary>
		/// Constructors without a group use -1, and those without min and max leave HasMinMax
		/// false.
		/// </summary>
		public LcdDataItem( string Key, string TreeNode):this(-1,Key, TreeNode,null)
		{}

		public LcdDataItem( string Key, string TreeNode, double min, double max):this(-1,Key, TreeNode,null,min,max)
		{}

		public LcdDataItem( int Group, string Key, string TreeNode):this(Group,Key, TreeNode,null)
		{}

		public LcdDataItem( int Group, string Key, string TreeNode, double min, double max):this(Group,Key, TreeNode,null,min,max)
		{}


		int _Group = -1;
		public LcdDataItem( int Group,string Key, string TreeNode, Type preferredRenderer, double min, double max)
		{
			_Key = Key;
			_TreeNode = TreeNode;
			_PrefRenderer = preferredRenderer;
			_LastUsed = DateTime.Now;
			_Value = null;
			_hasMinMax = true;
			_MinValue = min;
			_MaxValue = max;
			_Group = Group;
		}

		public LcdDataItem( int Group, string Key, string TreeNode, Type preferredRenderer)
		{
			_Group = Group;
			_Key = Key;
			_TreeNode = TreeNode;
			_PrefRenderer = preferredRenderer;
			_LastUsed = DateTime.Now;
			_Value = null;
			_hasMinMax = false;
		}
		
		public override string ToString()
		{
			return _Key;
		}
		
		public Type PreferredRenderer { get { return _PrefRenderer;}}
		public string Key { get {return _Key;} }
		public DateTime LastUsed{ get{ return _LastUsed;} set { _LastUsed = value;}}
		public string TreeNode { get {return _TreeNode;} }
		/// <summary>
		/// Reading Value updates LastUsed, so even a read for display counts as use; writing it
		/// does not.
		/// </summary>
		public object Value { get {_LastUsed = DateTime.Now; return _Value;} set {_Value = value;} }
		public bool HasMinMax{ get { return _hasMinMax;}}
		public double min { get { return _MinValue;}}
		public double max { get { return _MaxValue;}}
		public int Group { get {return _Group;} set {_Group = value;}}

		public void Dispose()
		{
			onDataChanged = null;
		}
	}
}
