/*
 * Reads attributes and XPath results from an XPathNavigator. Both attribute readers step onto the
 * attributes and, in a finally block, move back to the parent. A caller positioned on an element
 * therefore finds it there again after a return or exception. Both return null when there are no
 * attributes. ReadString and Select run a query with a namespace resolver; ReadString returns the
 * first match's string value, or null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Helpers.Extensions
{
	public static class XPathNavigatorHelper
	{
		#region Public Static Methods

		public static string ReadAttribute(this XPathNavigator navigator, string attributeName)
		{
			if (navigator == null)
			{
				throw new ArgumentNullException("navigator");
			}

			// Checked before any move, so an empty name leaves the navigator where it was.
			if (string.IsNullOrEmpty(attributeName))
			{
				return null;
			}

			if (!navigator.HasAttributes)
			{
				return null;
			}

			if (!navigator.MoveToFirstAttribute())
			{
				return null;
			}

			try
			{
				// Name is the qualified name and is compared ordinally, so "x:id" does not match
				// "id".
				if (navigator.Name.Equals(attributeName, StringComparison.Ordinal))
				{
					return navigator.Value;
				}

				while (navigator.MoveToNextAttribute())
				{
					if (navigator.Name.Equals(attributeName, StringComparison.Ordinal))
					{
						return navigator.Value;
					}
				}
			}
			finally
			{
				navigator.MoveToParent();
			}

			return null;
		}

		public static Dictionary<string, string> ReadAttributes(this XPathNavigator navigator)
		{
			if (navigator == null)
			{
				throw new ArgumentNullException("navigator");
			}

			if (!navigator.HasAttributes)
			{
				return null;
			}

			if (!navigator.MoveToFirstAttribute())
			{
				return null;
			}

			try
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				
				result.Add(navigator.Name, navigator.Value);

				while (navigator.MoveToNextAttribute())
				{
					// Add throws ArgumentException if two attributes report the same name.
					result.Add(navigator.Name, navigator.Value);
				}

				return result;
			}
			finally
			{
				navigator.MoveToParent();
			}
		}

		public static string ReadString(this XPathNavigator navigator, IXmlNamespaceResolver namespaceResolver, string query)
		{
			if (navigator == null)
			{
				throw new ArgumentNullException("navigator");
			}

			XPathNavigator nav = navigator.SelectSingleNode(query, namespaceResolver);
			if (nav != null)
			{
				return nav.Value;
			}

			return null;
		}

		public static XPathNodeIterator Select(this XPathNavigator navigator, IXmlNamespaceResolver namespaceResolver, string query)
		{
			if (navigator == null)
			{
				throw new ArgumentNullException("navigator");
			}

			return navigator.Select(query, namespaceResolver);
		}

		#endregion Public Static Methods
	}
}
