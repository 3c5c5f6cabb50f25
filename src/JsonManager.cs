/*
 * Wraps JsonUtility both ways, logging any exception. It returns the type's default for empty
 * input or a failed parse, and an empty string when serialization fails.
 */
using System;
using UnityEngine;

public class JsonManager {

	public JsonManager() {
	}

	private static T JsonToObject<T>( string value ) {
		if( !string.IsNullOrEmpty( value ) ) {
		    try {
		        return JsonUtility.FromJson<T>( value );
		    } catch( Exception ex ) {
		        Debug.LogError( ex );
		    }
		}

		return default(T);
	}

	private static string ObjectToJson( object obj ) {
		try {
		    return JsonUtility.ToJson( obj );
		} catch( Exception ex ) {
		    Debug.LogError( ex );
		}

		return string.Empty;
	}

}
