/*
 * Builds flat copies of BlackGameObject at startup and switches their renderers on and off in
 * groups. Start lays 100 squares on a grid indexed by a two-digit number, four border pieces and
 * one large field piece, then calls Reset so all start hidden. Field overloads show parts and
 * Reset hides everything, so Start must run before either.
 */
using UnityEngine;
using System.Collections.Generic;

public class  MyBlack : SingletonMonoBehaviour<MyBlack>
{
	public GameObject BlackGameObject;
	[SerializeField] private Mesh simpleMesh;

	private MeshRenderer[] meshArray;
	private GameObject field;
	private MeshRenderer[] wakuMeshes;

	void Start ()
	{
		{
			// Index i is read as a tens/ones pair by FugouToVector3, so indices 0 to 99 all get an
			// object even though Field only enables those whose two digits both lie from 1 to 9.
			int num = 100;
			GameObject[] tmpGames = new GameObject[num];
			meshArray = new MeshRenderer[num];
			for( int i = 0; i < tmpGames.Length; ++i )
			{
				Vector3 tmp = FugouToVector3( i );
				tmpGames[i] = (GameObject)Instantiate( BlackGameObject, tmp, Quaternion.identity );
				tmpGames[i].name = "black" + i.ToString();
				tmpGames[i].transform.localScale = new Vector3( 0.0686340f, 0, 0.074830f );
				tmpGames[i].transform.parent = this.transform;
				tmpGames[i].GetComponent<MeshFilter>().mesh = simpleMesh;
				meshArray[i] = tmpGames[i].GetComponent<MeshRenderer>();
			}
		}
		{
			int num = 4;
			GameObject[] tmpGames = new GameObject[num];
			wakuMeshes = new MeshRenderer[num];
			Vector3[] tmpSca = new Vector3[]
			{
				new Vector3( 0.640f, 1, 0.0093850f ),
				new Vector3( 0.0109520f, 1, 0.673470900f ),
				new Vector3( 0.0113417f, 1, 0.673470900f ),
				new Vector3( 0.640f, 1, 0.0083850f ),
			};
			Vector3[] tmpPos = new Vector3[]
			{
				new Vector3( 0, 1.01f, -3.0833316f ),
				new Vector3( 3.14524f, 1.01f, 0.3317155f ),
				new Vector3( -3.1432915f, 1.01f, 0.3317155f ),
				new Vector3( 0, 1.01f, 3.740995f ),
			};
			for( int i = 0; i < num; ++i )
			{
				tmpGames[i] = (GameObject)Instantiate( BlackGameObject, tmpPos[i], Quaternion.identity );
				tmpGames[i].name = "black_waku" + i.ToString();
				tmpGames[i].transform.localScale = tmpSca[i];
				tmpGames[i].transform.parent = this.transform;
				tmpGames[i].GetComponent<MeshFilter>().mesh = simpleMesh;
				wakuMeshes[i] = tmpGames[i].GetComponent<MeshRenderer>();
			}
		}

		{
			// Unlike the grid and border pieces, this piece is not parented under this transform;
			// afterwards only its renderer is toggled.
			field = (GameObject)Instantiate( BlackGameObject );
			field.transform.localScale = new Vector3( 2, 0, 2 );
			field.transform.position = new Vector3( 0, 1.01f, 0 );
		}
		Reset();
		
	}

	public void Field()
	{
		field.renderer.enabled = true;
	}

	public void Field( List<int> filter )
	{
		for( int j = 1;
		     j <= 9;
		     ++j )
		{
			for( int i = 1;
			     i <= 9;
			     ++i )
			{
				// The tens digit comes from i and the ones digit from j, so ids run 11 to 99 and
				// skip multiples of ten; for example, i=3 and j=7 give 37. A null filter enables
				// all 81.
				int id = 10 * i + j;
				if( filter == null || !filter.Contains( id ) )
				{
					meshArray[id].enabled = true;				
				}
			}
		}
		for( int i = 0; i < wakuMeshes.Length; ++i )
		{
			wakuMeshes[i].enabled = true;	
		}
	}

	public void Reset()
	{
		for( int i = 0; i < meshArray.Length; ++i )
		{
			meshArray[i].enabled = false;			
		}

		for( int i = 0; i < wakuMeshes.Length; ++i )
		{
			wakuMeshes[i].enabled = false;	
		}

		field.renderer.enabled = false;

	}

	private Vector3 FugouToVector3( int fugou )
	{
		// For example, 55 gives file 4 and rank 4, which the overload places at x 0 and z 0.33172,
		// the grid's centre square.
		int file = fugou / 10 - 1;
		int rank = fugou % 10 - 1;

		return FugouToVector3( file, rank );
	}

	private Vector3 FugouToVector3( float file, float rank )
	{
		float posX = 0.68634f * ( file - 4 );
		float posZ = 0.74830f * ( rank - 4 ) + 0.33172f;
		return new Vector3( posX, 1.01f, posZ );
	}

}
