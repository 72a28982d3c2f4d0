/*
 * Loads the credits screen's text groups once from a Resources text asset and keeps them in a
 * static array. LoadCredits parses only while creditGroups is still null, so later calls reuse the
 * array, and a failed load leaves it null so the next call tries again. Each group element's
 * optional font, size and color attributes override the Group defaults, and its text attribute
 * supplies the text.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System;

public static class Credits {
	private const string creditsFileName = "Credits.xml";

	public enum TextFont { font1 = 0, font2, font3 };

	/// <summary>
	/// One credits entry; the constructor's defaults remain wherever the XML omits an attribute.
	/// </summary>
	public class Group {
		public TextFont font;
		public float size;
		public Color color;
		public string text;

		public Group() {
			font = TextFont.font1;
			size = 0.6f;
			color = Color.white;
			text = string.Empty;
		}
	}


	/// <summary>
	/// Null until a load succeeds; then holds one entry per group element, in document order.
	/// </summary>
	public static Group[] creditGroups;

	static Dictionary<string, int> qd;


	public static void LoadCredits() {
		// Resources.Load takes a name without extension, so "Credits.xml" is passed as "Credits".
		if ( creditGroups == null )
		LoadFromXML( Path.GetFileNameWithoutExtension( creditsFileName ) );
	}

	// Loads the credits data from the given xml resource
	private static void LoadFromXML(string path) {
		Debug.Log( "Loading credits data from "+path );
		TextAsset xml = Resources.Load( path ) as TextAsset;
		if( xml != null ) {
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, no external DTDs or entities are fetched while parsing.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xml.text);
			// Matches group elements at any depth, in document order.
			XmlNodeList groupList = xmlDoc.GetElementsByTagName("group");

			creditGroups = new Group[ groupList.Count ];

			for(int i=0; i < groupList.Count; i++){
				// Every group element must carry a text attribute: the lookup below reads .Value
				// straight off it.
				creditGroups[ i ] = new Group();

				// group attributes
				XmlAttribute fontAttribute = groupList[i].Attributes["font"];
				// Parsing ignores case, so "Font2" gives font2; a name that is not a member
				// throws.
				if ( null != fontAttribute )
					creditGroups[ i ].font = (TextFont)Enum.Parse( typeof(TextFont), fontAttribute.Value, true );

				XmlAttribute sizeAttribute = groupList[i].Attributes["size"];
				// Invariant culture makes "0.8" parse with a dot on any device locale.
				if ( null != sizeAttribute )
					creditGroups[ i ].size = float.Parse( sizeAttribute.Value, System.Globalization.CultureInfo.InvariantCulture );

				XmlAttribute colorAttribute = groupList[i].Attributes["color"];
				if ( null != colorAttribute ) {
					// Only "black" is recognised; any other value, "red" included, gives white.
					switch ( colorAttribute.Value ) {
					case "black":
						creditGroups[ i ].color = Color.black;
						break;
					default:
						creditGroups[ i ].color = Color.white;
						break;
					}
				}


				// the text attribute is the text
				creditGroups[ i ].text = groupList[ i ].Attributes[ "text" ].Value;
			}
		} else {
			Debug.LogError("Credits data not found.");
		}
	}
}
