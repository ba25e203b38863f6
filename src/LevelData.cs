/*
 * Parses one tile code string into a position, the two types and the TypeB attributes. An optional
 * '.' or '#' prefix marks the tile starred or empty and shifts every index by one. After the
 * prefix, a string longer than three characters uses a five-digit position (two-digit x, one-digit
 * y, two-digit z); a shorter one uses three single digits. The digit after a long position gives
 * TypeA minus one, and any characters after that give TypeB minus one followed by its attributes.
 */
using UnityEngine;

[System.Serializable]
public class LevelData {
	
	public string[] ExtractedInfo = new string[3];
	
	public Vector3 Pos ;
	
	public int TypeA ;
	
	public int TypeB ;
	
	public int TypeBInitUnits = 1;
	
	public int TypeBUnits = 2;
	
	public Vector3 TypeBPos ;
	
	public bool TypeBAfterMove ;
	
	public bool Starred;
	
	public bool EmptyBlock ;
	
	public bool TypeBIfButton ;

	char[] ExtractedPos ;
	char[] ExtractedTypeBAttributes ;
	int i = 0;

	public LevelData (string Info){
		if (Info[0] == '.'){
			i = 1 ;
			
			Starred = true ;
		}
		else if (Info[0] == '#'){
			i = 1 ;
			
			EmptyBlock = true ;
		}
		
		// Worked example: "0310721" reads x 3, y 1, z 7, then TypeA 2 + 1 = 3 and TypeB 1 + 1 = 2
		// with no further attributes.
		if (Info.Length > 3 + i){
			ExtractedInfo[0] = Info.Substring(i , 5);

			ExtractedPos = ExtractedInfo[0].ToCharArray();

			Pos = new Vector3(int.Parse(ExtractedPos[0].ToString() + ExtractedPos[1].ToString()) , int.Parse(ExtractedPos[2].ToString()) , int.Parse(ExtractedPos[3].ToString() + ExtractedPos[4].ToString()));
		}
		else{
			ExtractedInfo[0] = Info.Substring(i , 3);

			ExtractedPos = ExtractedInfo[0].ToCharArray();

			Pos = new Vector3(int.Parse(ExtractedPos[0].ToString()) , int.Parse(ExtractedPos[1].ToString()) , int.Parse(ExtractedPos[2].ToString()));
		}	
		
		if (Info.Length > 5 + i){
			ExtractedInfo[1] = Info.Substring(i + 5 , 1 );
			
			TypeA = int.Parse(ExtractedInfo[1]) + 1 ;
		}
		else {
			// Without a TypeA digit, i is lowered so the TypeB test below also fails; such strings
			// keep TypeA 1 and TypeB 0.
			i -- ;
			
			TypeA = 1 ;
		}

		if (Info.Length > 6 + i){
			ExtractedInfo[2] = Info.Substring(i + 6 , Info.Length - i - 6);

			ExtractedTypeBAttributes = ExtractedInfo[2].ToCharArray();

			TypeB = int.Parse(ExtractedTypeBAttributes[0].ToString()) + 1 ;
			
			// Digit 3 encodes TypeB 3 with TypeBAfterMove set.
			if (TypeB == 4){
				TypeB = 3 ;
				
				TypeBAfterMove = true ;
			}
				

			// The attribute count picks the meaning; other counts keep TypeBInitUnits 1,
			// TypeBUnits 2 and a zero TypeBPos.
			switch(ExtractedTypeBAttributes.Length){
				case 2 :
					if (ExtractedTypeBAttributes[1] == '1') TypeBIfButton = true ;
			
				break;
				
				case 3 : 
					if (TypeB != 3){
						TypeBInitUnits = int.Parse(ExtractedTypeBAttributes[1].ToString());
			
						TypeBUnits = int.Parse(ExtractedTypeBAttributes[2].ToString());
					}
					else {
						TypeBPos = new Vector3(int.Parse(ExtractedTypeBAttributes[1].ToString()) , Pos.y , int.Parse(ExtractedTypeBAttributes[2].ToString()));
					}
					break;
				
				case 4:
					TypeBPos = new Vector3(int.Parse(ExtractedTypeBAttributes[1].ToString()) , int.Parse(ExtractedTypeBAttributes[2].ToString()) , int.Parse(ExtractedTypeBAttributes[3].ToString()));
					break ;
				
				case 6 :
					TypeBPos = new Vector3(int.Parse(ExtractedTypeBAttributes[1].ToString() + ExtractedTypeBAttributes[2].ToString()) , int.Parse(ExtractedTypeBAttributes[3].ToString()) , int.Parse(ExtractedTypeBAttributes[4].ToString() + ExtractedTypeBAttributes[5].ToString()));
					break;
			}
		}
	}
}
