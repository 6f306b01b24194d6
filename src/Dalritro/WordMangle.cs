/*
 * Splits a phrase at its spaces into word groups and gathers the distinct variants. getName and
 * getPhrase walk the phrase the same way: they take the first word and then, if another space
 * follows, the second word too. getName returns the words taken and getPhrase returns what is
 * left. mangle stores its input through setPhrase, combines the three results and keeps the list,
 * so getMangledArray returns it afterwards.
 */
namespace Dalritro
{
	using System;
	using System.Collections;
	public class WordMangle : IDisposable
	{
		private string phrase;
		/// <summary>
		/// Null until mangle has run, so getMangledArray returns null before that.
		/// </summary>
		private ArrayList mangled;
		public WordMangle()
		{}
		public WordMangle(string _phrase)
		{
			phrase = _phrase;
		}
		public void setPhrase(string _phrase)
		{
			phrase = _phrase;
		}
		public ArrayList getMangledArray()
		{
			return mangled;
		}
		/// <summary>
		/// Example: "a b c d" gives "a b", "a b" gives "a", and a single word or a phrase starting
		/// with a space gives "". A null phrase throws at IndexOf, which is outside any try.
		/// </summary>
		public string getName(string _phrase)
		{
			string remainder;
			int spaceIndex;
			string name;
			bool isFirstWord = true;
			name = "";
			remainder = _phrase;
			spaceIndex = _phrase.IndexOf(" ");
			while (true)
			{
				// A space at index 0 counts as no space, so the words taken so far are returned.
				if (spaceIndex <= 0)
				{
					return name;
				}
				// The loop takes only the first word; on its second pass it leaves to add the next
				// word below.
				if (! isFirstWord)
				{
					break;
				}
				try
				{
					name = remainder.Substring(0, spaceIndex);
					remainder = remainder.Remove(0, spaceIndex + 1);
					isFirstWord = false;
				}
				catch (Exception)
				{}
				spaceIndex = remainder.IndexOf(" ");
			}
			try
			{
				name = name + " " + remainder.Substring(0, spaceIndex);
				remainder = remainder.Remove(0, spaceIndex + 1);
			}
			catch (Exception)
			{}
			return name;
		}
		private string getPhrase()
		{
			return phrase;
		}
		/// <summary>
		/// Walks like getName but returns the remainder: "a b c d" gives "c d", "a b" gives "b",
		/// and a phrase with no space after index 0 comes back whole.
		/// </summary>
		public string getPhrase(string _phrase)
		{
			string remainder;
			int spaceIndex;
			string name;
			bool isFirstWord = true;
			name = "";
			remainder = _phrase;
			spaceIndex = _phrase.IndexOf(" ");
			while (true)
			{
				if (spaceIndex <= 0)
				{
					return remainder;
				}
				if (! isFirstWord)
				{
					break;
				}
				try
				{
					name = remainder.Substring(0, spaceIndex);
					remainder = remainder.Remove(0, spaceIndex + 1);
					isFirstWord = false;
				}
				catch (Exception)
				{}
				spaceIndex = remainder.IndexOf(" ");
			}
			try
			{
				name = name + " " + remainder.Substring(0, spaceIndex);
				remainder = remainder.Remove(0, spaceIndex + 1);
			}
			catch (Exception)
			{}
			return remainder;
		}
		/// <summary>
		/// The phrase's variants: the phrase itself, then the leading words that getName gives and
		/// the rest that getPhrase gives, leaving out empty and repeated ones, so a single word
		/// gives only itself.
		/// </summary>
		public ArrayList mangle(string _phrase)
		{
			// getPhrase() reads this field, so it must be set before the list below is built.
			setPhrase(_phrase);
			ArrayList variants = new ArrayList();
			// Example: "a b c" gives "a b c", "a b" and "c"; for "a", the empty name is skipped
			// and the repeated "a" is dropped.
			foreach (string variant in new string[] { getPhrase(), getName(_phrase), getPhrase(_phrase) })
			{
				if (variant != "" && ! variants.Contains(variant))
				{
					variants.Add(variant);
				}
			}
			setMangledArray(variants);
			return variants;
		}
		private void setMangledArray(ArrayList _mangled)
		{
			mangled = _mangled;
		}
		protected virtual void Dispose(bool disposing)
		{
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
