/*
 * Declares callback signatures: two take no arguments, one takes an exception, one takes a
 * boolean, and four take lists of objects, sites, named objects or a generic item type.
 */
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cylerio.ASE.Manager
{
	public delegate void SimpleDelegate();

	public delegate void CloseDelegate();

	public delegate void ExceptionDelegate(Exception exc);

	public delegate void BooleanDelegate(bool b);

	public delegate void SyncRowsDelegate(IEnumerable<IId_Object> list);

	public delegate void SyncSiteTreeNodesDelegate(IEnumerable<Site> list);

	/// <summary>
	/// Unlike the site variant, this one also carries a TreeNode passed as the parent.
	/// </summary>
	public delegate void SyncTreeNodesDelegate(IEnumerable<IdNameObject> list, TreeNode parentNode);

	public delegate void ItemListDelegate<T>(List<T> itemList);
}
