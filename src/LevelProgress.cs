using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/*
  * This script describes the progress of various games saved per player
  * */

[Serializable]
public class LevelProgress : IXmlSerializable, System.ICloneable {
  public bool completed = false;
  public LevelProgressDetail detail;
  public string m_levelName;

  // custom default constructor now that we have a 
  // constructor with paramaters
  public LevelProgress() { }
  
  // when we don't have a detail we probably want to build a detail
  // this is handled in the LevelList constructors.
  private LevelProgress( string levelName, bool done ) {
    m_levelName = levelName;
    completed = done;
  }
  
  // our "null" constructor
  public LevelProgress( string levelName ) : this( levelName, false ) { }
  
  public LevelProgress( LevelDetails levelDetails ) : this( levelDetails.name, false ) {
    // we have all the details to build out our level progress now.  
    BuildDetail(levelDetails.type);
  }
  
  /*************************
     *  Methods from the IXmlSerializable interface
     *  
     *  Required for xml serialization and construction.
     * ***********************/
  public System.Xml.Schema.XmlSchema GetSchema() {
    return null;
  }
  
  /// <summary>
  /// detail must be set before writing. The string-only constructors leave it null.
  /// </summary>
  public void WriteXml( XmlWriter writer ) {
    // level name goes as an attribute
    writer.WriteAttributeString( "name", m_levelName );
    
    // sure, sure.  completed. should help with fast summary page generation
    // and strings. strings. strings.
    writer.WriteAttributeString( "completed", this.completed.ToString () ); 
    // element data
    // this is what we're really interested in.
    // doing this means we need to know the type of data to serialize. ish.
    // see buildDetail to catch the serialization details
    XmlSerializer serializer = new XmlSerializer( this.detail.GetType() );
    // Writes a child element for the detail after the attributes. ReadXml chooses the detail type
    // from that element's name.
    serializer.Serialize( writer, this.detail );
  }
  
  public void ReadXml( XmlReader reader ) {
    // read levelname from our xml feed
    m_levelName = reader.GetAttribute( "name" );
    
    // try and grab our completd bool off that feed.
    Boolean.TryParse( reader[ "completed" ], out this.completed );
    
    // move the reader down the element depth
    reader.Read();
    
    // build our serializer from the described data type
    buildDetail( reader.LocalName );
    XmlSerializer serializer = new XmlSerializer( this.detail.GetType() );
    // Becomes null if the deserialized object is not a LevelProgressDetail.
    this.detail = serializer.Deserialize( reader ) as LevelProgressDetail;
    // step past </LevelProgress> so the next level is read from its own start tag
    reader.MoveToContent();
    if ( reader.NodeType == XmlNodeType.EndElement ) reader.ReadEndElement();
  }
  
  /* BuildDetail - predefine a detail as the type we'll need to read or write
     * 
     * supported types as of 7/9/2013 
     *    LevelType.Platform
     *    LevelType.Space
     *    LevelType.Falling 
     *    
     *    TypeNames for reference for when a type is undefined (see serialize):
     *    PlatformProgress
     *    SpaceProgress
     *    FallingProgress
     * */
  public void BuildDetail( LevelType type ) {
    switch ( type ) {
    case LevelType.Platform:
      detail = new PlatformProgress();
      break;
    case LevelType.Space:
      detail = new SpaceProgress();
      break;
    case LevelType.Fall:
      detail = new FallingProgress();
      break;
    default:
      detail = new UnknownProgress();
      break;
    }
  }

  /// <summary>
  /// Maps a detail element name back to a LevelType. The strings must match the names WriteXml
  /// gives the detail elements, or the detail loads as UnknownProgress.
  /// </summary>
  private void buildDetail( string typeName ) {
    switch ( typeName ) {
    case "PlatformProgress":
      BuildDetail( LevelType.Platform );
      break;
    case "SpaceProgress":
      BuildDetail( LevelType.Space );
      break;
    case "FallingProgress":
      BuildDetail( LevelType.Fall );
      break;
    default:
      this.detail = new UnknownProgress();
      break;
    }
  }
  
  public object Clone() {
    LevelProgress newLevelProgress = (LevelProgress) this.MemberwiseClone(); 
    // Copies the detail as well, so the clone and the original don't share one; detail must not be
    // null.
    newLevelProgress.detail = (LevelProgressDetail) this.detail.Clone();
    return newLevelProgress;
  }
}
