/*
 * Compares two Patch objects by UniqueFilename, ignoring case; it throws InvalidCastException if
 * either argument is not a Patch.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using CyviVia.ManagementSuite.PatchBiz;
using CyviVia.ManagementSuite.PatchBiz.XML;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class PatchSortClass : IComparer
	{
		int IComparer.Compare(Object x, Object y)
		{
			return new CaseInsensitiveComparer().Compare((((Patch)x).UniqueFilename), (((Patch)y).UniqueFilename) );
		}
	}
}
