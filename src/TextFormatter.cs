using UnityEngine;

public static class TextFormatter {
	
	public static string FormatScore(int score) // Format la valeur du parametre pour obtenir un score "humain lisible"
	{
		// A negative score keeps its minus sign in the string, so for -1234 a dot can land right
		// after the sign.
		string scorestr = score.ToString();
		
		// Dots go in from the right every three digits, so 1234567 becomes "1.234.567"; the loop
		// stops before index 0 so no leading dot appears.
		for (int i = scorestr.Length-3; i > 0; i -= 3) scorestr = scorestr.Insert(i, "."); // insertion de points tous les milliers
		
		scorestr += " pts";


		
		return scorestr;
	}
	
	public static string FormatDistance(int distance) // Format la valeur du parametre pour obtenir une distance "humaine lisible"
	{
		string str = distance.ToString();
		
		// Same grouping as FormatScore, 12345 becomes "12.345 m".
		for (int i = str.Length-3; i > 0; i -= 3) str = str.Insert(i, "."); //ins rtion de points tous les milliers
		
		str += " m";


		return str;
	}
	
	public static string FormatNumber(int num) // formatte un nombre
	{
		string str = num.ToString();

		for (int i = str.Length-3; i > 0; i -= 3) str = str.Insert(i, "."); //ins rtion de points tous les milliers

		return str;
	}
}
