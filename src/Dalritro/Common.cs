/*
 * Pulls element contents and attribute values out of XML-like text by plain string searching
 * rather than a parser, reads and writes files, and rewrites a fixed set of non-ASCII characters
 * as decimal numeric character references. getElementsByTagName walks each start tag of a name,
 * cuts out the text up to its close tag or "/>", filters it by an attribute name and value, and
 * returns the inner text; getElementByTagName returns the first of those results.
 * getAttributeValues walks the start tags that are followed by a space and returns the quoted
 * value after the first occurrence of an attribute name. The methods share no state and work only
 * on the arguments they are given. Both list methods leave empty values out of their ArrayLists of
 * strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;


namespace Dalritro
{
  public class Common
  {
    /// <summary>
    /// Returns, for each element named _tag, the text after the tag name up to its close tag or
    /// "/&gt;", optionally filtered. When _attr is empty the text is kept whole, so for an element
    /// with attributes it starts with the attribute text and the '&gt;'. When _attr is set, only
    /// elements whose text contains _attr are kept, and the part through '&gt;' is stripped. An
    /// empty _tag gives an empty list. Example: for &lt;item&gt;abc&lt;/item&gt;&lt;item
    /// id="3"&gt;abc&lt;/item&gt; with _attr "id" and _attrvalue "3", only the second yields "abc".
    /// </summary>
    public System.Collections.ArrayList getElementsByTagName(string _xml, string _tag, string _attr, string _attrvalue)
    {
      int startPos, tagClose, end;
      string restofxml, newxml, tagvalue;
      restofxml = _xml;

      int gate;

      gate = _xml.IndexOf("<" + _tag);
      if(gate >= 0) {
          do{
            restofxml = restofxml.Remove(0, gate+1);
            string nextChar = restofxml.Substring(_tag.Length, 1);
            gate = restofxml.IndexOf("<" + _tag);
          }while(gate >= 0);
      
      }
      
      System.Collections.ArrayList tempxmlnodes = new System.Collections.ArrayList();

      newxml = _xml;
      // Run the find tag code
      if (_tag.Length > 0)
      {
        // startPos is an index into newxml, which starts equal to _xml and is shortened on every
        // pass, so each search continues from where the previous element stopped.
        startPos = _xml.IndexOf("<" + _tag);
        if (startPos >= 0)
        {
          do
          {
            bool Closed = false;
            // Drops everything up to and including '<', so newxml now starts with the tag name and
            // every index below is relative to it.
            newxml = newxml.Remove(0, startPos + 1);

            string nextChar = newxml.Substring(_tag.Length, 1);

            // The character after the name must be a space or '>', so a search for item skips
            // <items> and <item2>. Any other character just moves the loop on to the next
            // occurrence.
            if (nextChar == " " || nextChar == ">")
            {
                
            
            // A matching close tag is looked for first. Only when none remains, or when this tag's
            // own '>' is preceded by '/', is the first "/>" used as the end of a self-closing tag.
            end = newxml.IndexOf("</" + _tag + ">");
            if (end > 0 && newxml.IndexOf("/>") != newxml.IndexOf(">") - 1)
            {
                Closed = true;
            }
            else
            {
                end = newxml.IndexOf("/>");
            }


            if (end > 0 || Closed == true)
            {
              // Takes the text after the name and the space or '>' that follows it, up to the end
              // marker. For newxml = item id="3">abc</item>, the tag length 4 and end 15 give
              // Substring(5, 10), which is id="3">abc. For item id="3"/> the value is id="3".
              tagvalue = newxml.Substring(_tag.Length + 1, end - _tag.Length - 1);
              // Moves newxml forward past the end marker ("/>" is two characters), so the next
              // IndexOf starts after this element.
              newxml = newxml.Remove(0, end + (Closed ? 3 : 2));
              // An empty _attr skips all filtering and stripping and keeps the raw text taken
              // above.
              if (_attr.Length > 0)
              {
                // _attr is matched anywhere in the text, content included, not only among the
                // attributes.
                if (tagvalue.IndexOf(_attr) >= 0)
                {
                  if (_attrvalue.Length > 0)
                  {
                    int pos;
                    pos = tagvalue.IndexOf(_attrvalue);
                    string delimiter;
                    // The character just before the first occurrence of _attrvalue, usually a
                    // quote, is taken as its delimiter. For id="3" and _attrvalue 3 the delimiter
                    // is the double quote.
                    if (pos >= 0)
                    {
                      delimiter = tagvalue.Substring(pos - 1, 1);
                    }
                    else
                      delimiter = "";
                    // The value only counts when the same delimiter also follows it. For id="31"
                    // the first 3 is preceded by a double quote, but "3" with quotes on both sides
                    // is absent, so the element is dropped. With the value absent the delimiter is
                    // empty, this test fails as well, and the element is dropped.
                    if (tagvalue.IndexOf(delimiter + _attrvalue + delimiter) >= 0)
                    {
                      // Strips the attribute text through the first '>', leaving only the content.
                      // The text of a self-closing tag holds no '>' of its own, so nothing is
                      // stripped from it here.
                      tagClose = tagvalue.IndexOf(">");
                      if (tagClose >= 0)
                        tagvalue = tagvalue.Remove(0, tagClose + 1);

                      // Cuts out the close tag, which is "</" plus the name plus ">", that is
                      // _tag.Length + 3 characters. A nested child's close tag is content and stays.
                      end = tagvalue.IndexOf("</" + _tag + ">");
                      if (end >= 0)
                        tagvalue = tagvalue.Remove(end, _tag.Length + 3);
                      else
                      {
                        // A self-closing tag has no content, so everything from "/>" on is
                        // dropped; in a closed element a "/>" belongs to a nested child.
                        int EndTag = tagvalue.IndexOf("/>");
                        if (EndTag >= 0 && !Closed)
                            tagvalue = tagvalue.Remove(EndTag, tagvalue.Length - EndTag);
                      }
                    }
                    else
                      tagvalue = "";
                  }
                  else
                  {
                    // Same stripping as in the value branch, used when only the attribute name has
                    // to be present.
                    tagClose = tagvalue.IndexOf(">");
                    if (tagClose >= 0)
                      tagvalue = tagvalue.Remove(0, tagClose + 1);

                    end = tagvalue.IndexOf("</" + _tag + ">");
                    if (end >= 0)
                      tagvalue = tagvalue.Remove(end, _tag.Length + 3);

                  }
                }
                else
                  tagvalue = "";
              }

              // Elements whose text ends up empty, whether filtered out or simply empty like
              // <item></item>, add nothing. The list can therefore be shorter than the number of
              // matching tags.
              if (tagvalue.Length > 0)
                tempxmlnodes.Add(tagvalue);
            }
            }
            // When no end marker was found, newxml was only advanced past '<'. This search then
            // finds the next occurrence after it, so the loop still moves forward and ends.
            startPos = newxml.IndexOf("<" + _tag);
          } while (startPos >= 0);
        }
      }

      return tempxmlnodes;
    }

    /// <summary>
    /// Returns the first value that getElementsByTagName finds for the same arguments, or "" when
    /// there is none.
    /// </summary>
    public string getElementByTagName(string _xml, string _tag, string _attr, string _attrvalue)
    {
      // Runs the full scan over all matching elements and keeps only the first, so it costs as
      // much as building the whole list.
      ArrayList tempxmlnodes = getElementsByTagName(_xml, _tag, _attr, _attrvalue);
      if (tempxmlnodes.Count > 0)
        return (string)tempxmlnodes[0];
      return "";
    }

    /// <summary>
    /// Returns, for each start tag of _tag, the value inside the quotes after the first place _attr
    /// appears in that element's text. Example: for &lt;row id="7"&gt;x&lt;/row&gt; and _attr "id",
    /// the text is cut to row id="7"&gt;x&lt;/. Cutting through "id" leaves ="7"&gt;x&lt;/, the
    /// double quote is found at index 1, and 7 is added.
    /// </summary>
    public ArrayList getAttributeValues(string _xml, string _tag, string _attr)
    {
      int start, startPos, end, pos;
      string restofxml, tagvalue, quote = "";
      string xmlstr = _xml;

      int gate;

      gate = _xml.IndexOf("<" + _tag);
      if(gate >= 0) {
          do{
            xmlstr = xmlstr.Remove(0, gate+1);
              gate = xmlstr.IndexOf("<" + _tag);
          }while(gate >= 0);
      
      }

        tagvalue = "";
      System.Collections.ArrayList tempxmlnodes = new System.Collections.ArrayList();

      restofxml = _xml;
      // Run the code
      if (_tag.Length >= 0)
      {
        // Requires a space after the name. This excludes longer names such as <rows, and it skips
        // tags written without attributes, such as <row>.
        startPos = _xml.IndexOf("<" + _tag + " ");
        if (startPos >= 0)
        {
          do
          {
            // restofxml only moves past the '<' of this tag, not past the whole element, so a
            // nested tag of the same name is visited on a later pass.
            restofxml = restofxml.Remove(0, startPos + 1);

            // The element's text ends at the first close tag of that name or, when there is none,
            // at the first "/>" anywhere after it.
            end = restofxml.IndexOf("</" + _tag);
            if (end < 0)
                end = restofxml.IndexOf("/>");
            if (end > 0)
            {
              // end + 2 keeps the first two characters of the end marker. The attribute search
              // below only needs the start tag, which comes first in this text.
              tagvalue = restofxml.Substring(0, end + 2);
              if (_attr.Length >= 0)
              {
                // The first occurrence of _attr anywhere in the text is used, whether it is a
                // whole attribute name, part of a longer name, or in the content.
                pos = tagvalue.IndexOf(_attr);
                if (pos >= 0)
                {
                  // Cuts through the end of the attribute name, so the text now starts with what
                  // follows it, such as ="7".
                  tagvalue = tagvalue.Remove(0, _attr.Length + pos);
                  pos = tagvalue.IndexOf("\"");
                  // A double quote within the first four characters after the name is taken as the
                  // delimiter, which allows for "=" and a few spaces. In every other case a single
                  // quote is assumed. For ="7" the quote is at index 1, so the quote is a double quote.
                  if (pos >= 0 && pos <= 3)
                    quote = tagvalue.Substring(pos, 1);
                  else
                    quote = "'";
                  // The value lies between the first two delimiter characters. When no closing
                  // delimiter is found, the rest of the text is kept as the value.
                  start = tagvalue.IndexOf(quote);
                  if (start >= 0)
                  {
                    tagvalue = tagvalue.Remove(0, start + 1);
                  }
                  end = tagvalue.IndexOf(quote);
                  if (end >= 0)
                  {
                    tagvalue = tagvalue.Remove(end, tagvalue.Length - end);
                  }
                }
                else
                  tagvalue = "";
              }
                else
                  tagvalue = "";
            }

            if (tagvalue.Length > 0)
              tempxmlnodes.Add(tagvalue);
            startPos = restofxml.IndexOf("<" + _tag + " ");
          } while (startPos >= 0);
        }
      }

      return tempxmlnodes;
    }

    /// <summary>
    /// Reads the whole file into memory at once.
    /// </summary>
    public byte[] openFile(string _filename)
    {
      try
      {
        return System.IO.File.ReadAllBytes(_filename);
      }
      catch (Exception)
      {
        // Any failure, such as a missing file or denied access, returns a one-element array
        // holding 0 instead of throwing, so callers receive a non-null array.
        return new byte[1];
      }
    }

    /// <summary>
    /// Writes the text to the file, replacing what was there.
    /// </summary>
    public void saveTextFile(string _filename, string _text)
    {
      // WriteAllText creates the file if needed, overwrites an existing one and encodes in UTF-8
      // without a byte order mark. Errors such as a missing folder are thrown to the caller,
      // unlike in openFile.
      System.IO.File.WriteAllText(_filename, _text);
    }

    /// <summary>
    /// Replaces each listed non-ASCII character with a decimal numeric character reference, made of
    /// &amp;#, the character's code point and ';'. For example, café becomes caf&amp;#233;.
    /// Characters not in the list pass through unchanged, and &amp;, &lt; and &gt; are not escaped.
    /// Each replacement produces only ASCII text that no later entry matches, so the order of the
    /// entries does not change the result. Every Replace scans and copies the whole string once
    /// more.
    /// </summary>
    public string toUTF8(string _replace)
    {
        _replace = _replace.Replace("¡", "&#161;");
        _replace = _replace.Replace("¢", "&#162;");
        _replace = _replace.Replace("£", "&#163;");
        _replace = _replace.Replace("¤", "&#164;");
        _replace = _replace.Replace("¥", "&#165;");
        _replace = _replace.Replace("¦", "&#166;");
        _replace = _replace.Replace("§", "&#167;");
        _replace = _replace.Replace("¨", "&#168;");
        _replace = _replace.Replace("©", "&#169;");
        _replace = _replace.Replace("ª", "&#170;");
        _replace = _replace.Replace("«", "&#171;");
        _replace = _replace.Replace("¬", "&#172;");
        _replace = _replace.Replace("®", "&#174;");
        _replace = _replace.Replace("¯", "&#175;");
        _replace = _replace.Replace("°", "&#176;");
        _replace = _replace.Replace("±", "&#177;");
        _replace = _replace.Replace("²", "&#178;");
        _replace = _replace.Replace("³", "&#179;");
        _replace = _replace.Replace("´", "&#180;");
        _replace = _replace.Replace("µ", "&#181;");
        _replace = _replace.Replace("¶", "&#182;");
        _replace = _replace.Replace("·", "&#183;");
        _replace = _replace.Replace("¸", "&#184;");
        _replace = _replace.Replace("¹", "&#185;");
        _replace = _replace.Replace("º", "&#186;");
        _replace = _replace.Replace("»", "&#187;");
        _replace = _replace.Replace("¼", "&#188;");
        _replace = _replace.Replace("½", "&#189;");
        _replace = _replace.Replace("¾", "&#190;");
        _replace = _replace.Replace("¿", "&#191;");
        _replace = _replace.Replace("À", "&#192;");
        _replace = _replace.Replace("Á", "&#193;");
        _replace = _replace.Replace("Â", "&#194;");
        _replace = _replace.Replace("Ã", "&#195;");
        _replace = _replace.Replace("Ä", "&#196;");
        _replace = _replace.Replace("Å", "&#197;");
        _replace = _replace.Replace("Æ", "&#198;");
        _replace = _replace.Replace("Ç", "&#199;");
        _replace = _replace.Replace("È", "&#200;");
        _replace = _replace.Replace("É", "&#201;");
        _replace = _replace.Replace("Ê", "&#202;");
        _replace = _replace.Replace("Ë", "&#203;");
        _replace = _replace.Replace("Ì", "&#204;");
        _replace = _replace.Replace("Í", "&#205;");
        _replace = _replace.Replace("Î", "&#206;");
        _replace = _replace.Replace("Ï", "&#207;");
        _replace = _replace.Replace("Ð", "&#208;");
        _replace = _replace.Replace("Ò", "&#210;");
        _replace = _replace.Replace("Ó", "&#211;");
        _replace = _replace.Replace("Ô", "&#212;");
        _replace = _replace.Replace("Õ", "&#213;");
        _replace = _replace.Replace("Ö", "&#214;");
        _replace = _replace.Replace("×", "&#215;");
        _replace = _replace.Replace("Ø", "&#216;");
        _replace = _replace.Replace("Ù", "&#217;");
        _replace = _replace.Replace("Ú", "&#218;");
        _replace = _replace.Replace("Û", "&#219;");
        _replace = _replace.Replace("Ü", "&#220;");
        _replace = _replace.Replace("Ý", "&#221;");
        _replace = _replace.Replace("Þ", "&#222;");
        _replace = _replace.Replace("ß", "&#223;");
        _replace = _replace.Replace("à", "&#224;");
        _replace = _replace.Replace("á", "&#225;");
        _replace = _replace.Replace("â", "&#226;");
        _replace = _replace.Replace("ã", "&#227;");
        _replace = _replace.Replace("ä", "&#228;");
        _replace = _replace.Replace("å", "&#229;");
        _replace = _replace.Replace("æ", "&#230;");
        _replace = _replace.Replace("ç", "&#231;");
        _replace = _replace.Replace("è", "&#232;");
        _replace = _replace.Replace("é", "&#233;");
        _replace = _replace.Replace("ê", "&#234;");
        _replace = _replace.Replace("ë", "&#235;");
        _replace = _replace.Replace("ì", "&#236;");
        _replace = _replace.Replace("í", "&#237;");
        _replace = _replace.Replace("î", "&#238;");
        _replace = _replace.Replace("ï", "&#239;");
        _replace = _replace.Replace("ð", "&#240;");
        _replace = _replace.Replace("ñ", "&#241;");
        _replace = _replace.Replace("ò", "&#242;");
        _replace = _replace.Replace("ó", "&#243;");
        _replace = _replace.Replace("ô", "&#244;");
        _replace = _replace.Replace("õ", "&#245;");
        _replace = _replace.Replace("ö", "&#246;");
        _replace = _replace.Replace("÷", "&#247;");
        _replace = _replace.Replace("ø", "&#248;");
        _replace = _replace.Replace("ù", "&#249;");
        _replace = _replace.Replace("ú", "&#250;");
        _replace = _replace.Replace("û", "&#251;");
        _replace = _replace.Replace("ü", "&#252;");
        _replace = _replace.Replace("ý", "&#253;");
        _replace = _replace.Replace("þ", "&#254;");
        _replace = _replace.Replace("ÿ", "&#255;");
        _replace = _replace.Replace("Œ", "&#338;");
        _replace = _replace.Replace("œ", "&#339;");
        _replace = _replace.Replace("Š", "&#352;");
        _replace = _replace.Replace("š", "&#353;");
        _replace = _replace.Replace("Ÿ", "&#376;");
        _replace = _replace.Replace("ƒ", "&#402;");
        _replace = _replace.Replace("ˆ", "&#710;");
        _replace = _replace.Replace("˜", "&#732;");
        _replace = _replace.Replace("Α", "&#913;");
        _replace = _replace.Replace("Β", "&#914;");
        _replace = _replace.Replace("Γ", "&#915;");
        _replace = _replace.Replace("Δ", "&#916;");
        _replace = _replace.Replace("Θ", "&#920;");
        _replace = _replace.Replace("Ι", "&#921;");
        _replace = _replace.Replace("Κ", "&#922;");
        _replace = _replace.Replace("Λ", "&#923;");
        _replace = _replace.Replace("Ξ", "&#926;");
        _replace = _replace.Replace("Ο", "&#927;");
        _replace = _replace.Replace("Π", "&#928;");
        _replace = _replace.Replace("Ρ", "&#929;");
        _replace = _replace.Replace("Σ", "&#931;");
        _replace = _replace.Replace("Τ", "&#932;");
        _replace = _replace.Replace("Υ", "&#933;");
        _replace = _replace.Replace("Φ", "&#934;");
        _replace = _replace.Replace("Χ", "&#935;");
        _replace = _replace.Replace("Ψ", "&#936;");
        _replace = _replace.Replace("Ω", "&#937;");
        _replace = _replace.Replace("α", "&#945;");
        _replace = _replace.Replace("β", "&#946;");
        _replace = _replace.Replace("γ", "&#947;");
        _replace = _replace.Replace("δ", "&#948;");
        _replace = _replace.Replace("ε", "&#949;");
        _replace = _replace.Replace("ζ", "&#950;");
        _replace = _replace.Replace("η", "&#951;");
        _replace = _replace.Replace("θ", "&#952;");
        _replace = _replace.Replace("ι", "&#953;");
        _replace = _replace.Replace("κ", "&#954;");
        _replace = _replace.Replace("λ", "&#955;");
        _replace = _replace.Replace("μ", "&#956;");
        _replace = _replace.Replace("ν", "&#957;");
        _replace = _replace.Replace("ξ", "&#958;");
        _replace = _replace.Replace("ο", "&#959;");
        _replace = _replace.Replace("π", "&#960;");
        _replace = _replace.Replace("ρ", "&#961;");
        _replace = _replace.Replace("ς", "&#962;");
        _replace = _replace.Replace("σ", "&#963;");
        _replace = _replace.Replace("τ", "&#964;");
        _replace = _replace.Replace("υ", "&#965;");
        _replace = _replace.Replace("φ", "&#966;");
        _replace = _replace.Replace("χ", "&#967;");
        _replace = _replace.Replace("ψ", "&#968;");
        _replace = _replace.Replace("ω", "&#969;");
        _replace = _replace.Replace("ϑ", "&#977;");
        _replace = _replace.Replace("ϒ", "&#978;");
        _replace = _replace.Replace("ϖ", "&#982;");
        _replace = _replace.Replace("–", "&#8211;");
        _replace = _replace.Replace("—", "&#8212;");
        _replace = _replace.Replace("‘", "&#8216;");
        _replace = _replace.Replace("’", "&#8217;");
        _replace = _replace.Replace("‚", "&#8218;");
        _replace = _replace.Replace("“", "&#8220;");
        _replace = _replace.Replace("”", "&#8221;");
        _replace = _replace.Replace("„", "&#8222;");
        _replace = _replace.Replace("†", "&#8224;");
        _replace = _replace.Replace("‡", "&#8225;");
        _replace = _replace.Replace("•", "&#8226;");
        _replace = _replace.Replace("…", "&#8230;");
        _replace = _replace.Replace("‰", "&#8240;");
        _replace = _replace.Replace("′", "&#8242;");
        _replace = _replace.Replace("″", "&#8243;");
        _replace = _replace.Replace("‹", "&#8249;");
        _replace = _replace.Replace("›", "&#8250;");
        _replace = _replace.Replace("‾", "&#8254;");
        _replace = _replace.Replace("⁄", "&#8260;");
        _replace = _replace.Replace("€", "&#8364;");
        _replace = _replace.Replace("ℑ", "&#8465;");
        _replace = _replace.Replace("℘", "&#8472;");
        _replace = _replace.Replace("ℜ", "&#8476;");
        _replace = _replace.Replace("™", "&#8482;");
        _replace = _replace.Replace("ℵ", "&#8501;");
        _replace = _replace.Replace("←", "&#8592;");
        _replace = _replace.Replace("↑", "&#8593;");
        _replace = _replace.Replace("→", "&#8594;");
        _replace = _replace.Replace("↓", "&#8595;");
        _replace = _replace.Replace("↔", "&#8596;");
        _replace = _replace.Replace("↵", "&#8629;");
        _replace = _replace.Replace("⇐", "&#8656;");
        _replace = _replace.Replace("⇑", "&#8657;");
        _replace = _replace.Replace("⇒", "&#8658;");
        _replace = _replace.Replace("⇓", "&#8659;");
        _replace = _replace.Replace("⇔", "&#8660;");
        _replace = _replace.Replace("∀", "&#8704;");
        _replace = _replace.Replace("∂", "&#8706;");
        _replace = _replace.Replace("∃", "&#8707;");
        _replace = _replace.Replace("∅", "&#8709;");
        _replace = _replace.Replace("∇", "&#8711;");
        _replace = _replace.Replace("∈", "&#8712;");
        _replace = _replace.Replace("∉", "&#8713;");
        _replace = _replace.Replace("∋", "&#8715;");
        _replace = _replace.Replace("∏", "&#8719;");
        _replace = _replace.Replace("∑", "&#8721;");
        _replace = _replace.Replace("−", "&#8722;");
        _replace = _replace.Replace("∗", "&#8727;");
        _replace = _replace.Replace("√", "&#8730;");
        _replace = _replace.Replace("∝", "&#8733;");
        _replace = _replace.Replace("∞", "&#8734;");
        _replace = _replace.Replace("∠", "&#8736;");
        _replace = _replace.Replace("∧", "&#8743;");
        _replace = _replace.Replace("∨", "&#8744;");
        _replace = _replace.Replace("∩", "&#8745;");
        _replace = _replace.Replace("∪", "&#8746;");
        _replace = _replace.Replace("∫", "&#8747;");
        _replace = _replace.Replace("∴", "&#8756;");
        _replace = _replace.Replace("∼", "&#8764;");
        _replace = _replace.Replace("≅", "&#8773;");
        _replace = _replace.Replace("≈", "&#8776;");
        _replace = _replace.Replace("≠", "&#8800;");
        _replace = _replace.Replace("≡", "&#8801;");
        _replace = _replace.Replace("≤", "&#8804;");
        _replace = _replace.Replace("≥", "&#8805;");
        _replace = _replace.Replace("⊂", "&#8834;");
        _replace = _replace.Replace("⊃", "&#8835;");
        _replace = _replace.Replace("⊄", "&#8836;");
        _replace = _replace.Replace("⊆", "&#8838;");
        _replace = _replace.Replace("⊇", "&#8839;");
        _replace = _replace.Replace("⊕", "&#8853;");
        _replace = _replace.Replace("⊗", "&#8855;");
        _replace = _replace.Replace("⊥", "&#8869;");
        _replace = _replace.Replace("⋅", "&#8901;");
        _replace = _replace.Replace("⌈", "&#8968;");
        _replace = _replace.Replace("⌉", "&#8969;");
        _replace = _replace.Replace("⌊", "&#8970;");
        _replace = _replace.Replace("⌋", "&#8971;");
        _replace = _replace.Replace("⟨", "&#10216;");
        _replace = _replace.Replace("⟩", "&#10217;");
        _replace = _replace.Replace("◊", "&#9674;");
        _replace = _replace.Replace("♠", "&#9824;");
        _replace = _replace.Replace("♣", "&#9827;");
        _replace = _replace.Replace("♥", "&#9829;");
        _replace = _replace.Replace("♦", "&#9830;");
        
        // ASCII-only input comes back unchanged, because no entry is an ASCII character.
        return _replace;
    }
  }
}
