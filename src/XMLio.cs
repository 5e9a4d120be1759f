using System;
using Invelos.DVDProfilerPlugin;

namespace SideCar
{
	public class XMLio
	{
		/// <summary>
		/// Pulls one value out of raw XML text by plain substring search, with no parsing. Type 0
		/// reads an attribute from an opening tag, type 1 reads the text between open and close
		/// tags, type 2 reads an attribute inside the element's content, and type 3 reads the first
		/// matching attribute anywhere. Any other type leaves found as "".
		/// </summary>
		public static void XMLFind(int type, int occurrence, string xmltext, string element, string attribute, ref string found)
		{
			string leftstr = "";
			string rightstr = "";
			string inbetween = "";
			found = "";

			// find active element, attribute=value
			if (type == 0)
			{
				leftstr = "<" + element;
				rightstr = ">";

				// first find/get the element
				getInBetween(leftstr, rightstr, xmltext, ref inbetween);

				// then get the attribute in it
				if (inbetween != "")
				{
					// Only the text between "<element" and the next ">" is searched, so the
					// attribute is taken from that element's own tag.
					leftstr = attribute + "=\"";
					rightstr = "\"";
					getInBetween(leftstr, rightstr, inbetween, ref found);
				}
			}

			// find value between open-close element
			else if (type == 1)
			{
				leftstr = "<" + element + ">";
				rightstr = "</" + element + ">";
				getInBetween(leftstr, rightstr, xmltext, ref found);
			}

			// find value through element and attribute
			else if (type == 2)
			{
				leftstr = "<" + element + ">";
				rightstr = "</" + element + ">";

				// first find/get the element
				getInBetween(leftstr, rightstr, xmltext, ref inbetween);

				// then get the attribute in it
				if (inbetween != "")
				{
					leftstr = attribute + "=\"";
					rightstr = "\"";
					getInBetween(leftstr, rightstr, inbetween, ref found);
				}
			}

			// topmost attribute, match to left but not necessarily close to left
			else if (type == 3)
			{
				leftstr = attribute + "=\"";
				rightstr = "\"";
				getInBetween(leftstr, rightstr, xmltext, ref found);
			}
		}

		/// <summary>
		/// Sets found to the text after the first ls and before the next rs. It stays "" when ls is
		/// absent or no rs follows it.
		/// </summary>
		public static void getInBetween(string ls, string rs, string xmltext, ref string found)
		{
			found = "";
			int pos0 = xmltext.IndexOf(ls);
			if (pos0 < 0)
				return;

			int pos1 = xmltext.IndexOf(rs, pos0 + ls.Length);
			if (pos1 <= pos0 + ls.Length)
				return;

			found = xmltext.Substring(pos0 + ls.Length, pos1 - pos0 - ls.Length);
		}
	}
}
