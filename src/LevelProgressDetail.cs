/*
 * Stores one level's results as three generic point flags, which each subclass maps to its own
 * fields. UnknownProgress holds the flags in auto-properties, writes nothing and skips its element
 * when read, so its flags are not kept across a save. PlatformProgress, SpaceProgress and
 * FallingProgress back the flags with named bool fields, write them as attributes and read them
 * back before skipping past the element.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

public abstract class LevelProgressDetail : IXmlSerializable, ICloneable {
	/// <summary>
	/// FirstPoint, SecondPoint and ThirdPoint let callers read and set a level's results without
	/// knowing which subclass holds them.
	/// </summary>
	public abstract bool FirstPoint { get; set; }
	public abstract bool SecondPoint { get; set; }
	public abstract bool ThirdPoint { get; set; }

	public System.Xml.Schema.XmlSchema GetSchema() {
		return null;
	}

	public abstract void ReadXml(XmlReader reader);
	public abstract void WriteXml(XmlWriter writer);
	public abstract object Clone();
}



[Serializable]
public class UnknownProgress : LevelProgressDetail {
	public UnknownProgress() { }

	public override void WriteXml(XmlWriter writer) {
	}

	public override void ReadXml(XmlReader reader) {
		// Skip moves past the whole element so the reader lands on the next sibling.
		reader.Skip();
	}

	public override object Clone() {
		// Builds a new object carrying the three flags, since nothing of them is written to XML.
		return new UnknownProgress() {
			FirstPoint = this.FirstPoint,
			SecondPoint = this.SecondPoint,
			ThirdPoint = this.ThirdPoint
		};
	}

	public override bool FirstPoint { get; set; }
	public override bool SecondPoint { get; set; }
	public override bool ThirdPoint { get; set; }
}


[Serializable]
public class PlatformProgress : UnknownProgress {
	/// <summary>
	/// Backs FirstPoint, SecondPoint and ThirdPoint in that order.
	/// </summary>
	public bool allOrbsCollected = false;
	public bool animalCollected = false;
	public bool didntLoseHeart = false;

	public PlatformProgress() { }

	public override void WriteXml(XmlWriter writer) {
		writer.WriteAttributeString("allOrbsCollected", allOrbsCollected.ToString());
		writer.WriteAttributeString("animalCollected", animalCollected.ToString());
		writer.WriteAttributeString("didntLoseHeart", didntLoseHeart.ToString());
	}

	public override void ReadXml(XmlReader reader) {
		// TryParse writes false on failure, so a missing attribute resets its field to false.
		Boolean.TryParse(reader["allOrbsCollected"], out allOrbsCollected);
		Boolean.TryParse(reader["animalCollected"], out animalCollected);
		Boolean.TryParse(reader["didntLoseHeart"], out didntLoseHeart);
		// Attributes are read while on the start tag; Skip then passes the element so the next one
		// can be read.
		reader.Skip();
	}

	public override bool FirstPoint {
		get { return allOrbsCollected; }
		set { allOrbsCollected = value; }
	}

	public override bool SecondPoint {
		get { return animalCollected; }
		set { animalCollected = value; }
	}

	public override bool ThirdPoint {
		get { return didntLoseHeart; }
		set { didntLoseHeart = value; }
	}

	public override object Clone() {
		// MemberwiseClone is enough here because the fields are all bools, with no references to
		// share.
		return this.MemberwiseClone();
	}
}


[Serializable]
public class SpaceProgress : UnknownProgress {
	/// <summary>
	/// Same layout and attribute names as FallingProgress; the star fields map in order onto the
	/// three points.
	/// </summary>
	public bool oneStar = false;
	public bool twoStars = false;
	public bool threeStars = false;

	public SpaceProgress() { }

	public override bool FirstPoint {
		get { return oneStar; }
		set { oneStar = value; }
	}

	public override bool SecondPoint {
		get { return twoStars; }
		set { twoStars = value; }
	}

	public override bool ThirdPoint {
		get { return threeStars; }
		set { threeStars = value; }
	}

	public override void WriteXml(XmlWriter writer) {
		writer.WriteAttributeString("oneStar", oneStar.ToString());
		writer.WriteAttributeString("twoStars", twoStars.ToString());
		writer.WriteAttributeString("threeStars", threeStars.ToString());
	}

	public override void ReadXml(XmlReader reader) {
		// A missing or malformed attribute reads as false.
		Boolean.TryParse(reader["oneStar"], out oneStar);
		Boolean.TryParse(reader["twoStars"], out twoStars);
		Boolean.TryParse(reader["threeStars"], out threeStars);
		reader.Skip();
	}

	public override object Clone() {
		return this.MemberwiseClone();
	}
}


[Serializable]
public class FallingProgress : UnknownProgress {
	/// <summary>
	/// Mirrors SpaceProgress field for field, with the same attribute names.
	/// </summary>
	public bool oneStar = false;
	public bool twoStars = false;
	public bool threeStars = false;

	public FallingProgress() { }

	public override bool FirstPoint {
		get { return oneStar; }
		set { oneStar = value; }
	}

	public override bool SecondPoint {
		get { return twoStars; }
		set { twoStars = value; }
	}

	public override bool ThirdPoint {
		get { return threeStars; }
		set { threeStars = value; }
	}

	public override void WriteXml(XmlWriter writer) {
		writer.WriteAttributeString("oneStar", oneStar.ToString());
		writer.WriteAttributeString("twoStars", twoStars.ToString());
		writer.WriteAttributeString("threeStars", threeStars.ToString());
	}

	public override void ReadXml(XmlReader reader) {
		Boolean.TryParse(reader["oneStar"], out oneStar);
		Boolean.TryParse(reader["twoStars"], out twoStars);
		Boolean.TryParse(reader["threeStars"], out threeStars);
		reader.Skip();
	}

	public override object Clone() {
		return this.MemberwiseClone();
	}
}
