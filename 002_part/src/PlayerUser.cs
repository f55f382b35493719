using UnityEngine;
using System.Xml.Serialization;


// curently will be mapped to userId
// for usage in getting or setting various user data
public class PlayerUser: JALVANEXPlayer
{
	
}
