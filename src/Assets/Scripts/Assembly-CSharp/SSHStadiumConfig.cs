/*
 * Configures the stadium flag materials. SetFlags tints both materials with two colors, gives
 * MFlags the pattern texture for the kit type and resets its name texture to one loaded from
 * Resources. SetSpecialFlag can then replace that name texture for a few team names, so calling
 * SetFlags after SetSpecialFlag undoes the special texture. Instance is set in Awake, and every
 * static method depends on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SSHStadiumConfig : MonoBehaviour
{
	public Material MFlags, MFlagsNoText;

	public static SSHStadiumConfig Instance { get; private set; }
	void Awake()
	{
		Instance = this;
	}

	public static void SetFlags( SCTypes.TipoEquipacion type, Color color1, Color color2 )
	{
		Instance.MFlags.SetColor( "_ColorA", color1 );
		Instance.MFlags.SetColor( "_ColorB", color2 );

		// Only the colors are set on MFlagsNoText; its textures are left untouched.
		Instance.MFlagsNoText.SetColor( "_ColorA", color1 );
		Instance.MFlagsNoText.SetColor( "_ColorB", color2 );
		
		Instance.MFlags.SetTexture( "_MainTex", Instance.GetFlagTexture( type ) );
		Instance.MFlags.SetTexture( "_NameTex", Resources.Load<Texture>( "oie_transparent" ) );
	}

	public Texture ManUnitedFlag;
	public Texture ManCityFlag;
	public Texture TottenhamFlag;
	public Texture ColoradoFlag;
	public Texture MinesottaFlag;
	public Texture SanJoseFlag;
	public Texture LiverpoolFlag;
	public Texture ChelseaFlag;
	public Texture ArsenalFlag;

	public List<Texture2D> FlagTypes = new List<Texture2D>();
	/// <summary>
	/// FlagTypes order must match the kit types: entries 0 to 7 map to the listed cases, so the
	/// list needs at least eight textures. Any other type falls back to entry 0.
	/// </summary>
	public Texture2D GetFlagTexture( SCTypes.TipoEquipacion type )
	{
		Texture2D ret = null;
		switch ( type )
		{
			case SCTypes.TipoEquipacion.Cuadros:
				ret = FlagTypes[0];
				break;
			case SCTypes.TipoEquipacion.LineaCentralHorizontal:
				ret = FlagTypes[1];
				break;
			case SCTypes.TipoEquipacion.LineaCentralVertical:
				ret = FlagTypes[2];
				break;
			case SCTypes.TipoEquipacion.LineaDiagonal:
				ret = FlagTypes[3];
				break;
			case SCTypes.TipoEquipacion.LineasHorizontales:
				ret = FlagTypes[4];
				break;
			case SCTypes.TipoEquipacion.Lisa:
				ret = FlagTypes[5];
				break;
			case SCTypes.TipoEquipacion.LisaMangasDistintas:
				ret = FlagTypes[6];
				break;
			case SCTypes.TipoEquipacion.RayasVerticales:
				ret = FlagTypes[7];
				break;
			default:
				ret = FlagTypes[0];
				break;
		}

		return ret;
	}

	public static void SetSpecialFlag( string teamName )
	{
		// Matches are exact and case-sensitive, and U23 names share the senior texture. An
		// unlisted name leaves the name texture as SetFlags set it.
		if( teamName == "Man United" || teamName == "Man United U23" )
		{
			Instance.MFlags.SetTexture( "_NameTex", Instance.ManUnitedFlag );
		}
		if( teamName == "Man City" || teamName == "Man City U23" )
		{
			Instance.MFlags.SetTexture( "_NameTex", Instance.ManCityFlag );
		}
		if( teamName == "Tottenham" || teamName == "Tottenham U23" )
		{
			Instance.MFlags.SetTexture( "_NameTex", Instance.TottenhamFlag );
		}
		if( teamName == "Colorado" )
		{
			Instance.MFlags.SetTexture( "_NameTex", Instance.ColoradoFlag );
		}
		if( teamName == "Minnesota" )
		{
			Instance.MFlags.SetTexture( "_NameTex", Instance.MinesottaFlag );
		}
		if( teamName == "San Jose" )
		{
			Instance.MFlags.SetTexture( "_NameTex", Instance.SanJoseFlag );
		}
		if( teamName == "Liverpool" )
		{
			Instance.MFlags.SetTexture( "_NameTex", Instance.LiverpoolFlag );
		}
		if( teamName == "Chelsea" )
		{
			Instance.MFlags.SetTexture( "_NameTex", Instance.ChelseaFlag );
		}
		if( teamName == "Arsenal" )
		{
			Instance.MFlags.SetTexture( "_NameTex", Instance.ArsenalFlag );
		}
	}
}
