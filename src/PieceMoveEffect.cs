/*
 * Spawns a burst of sixteen particles that each fly from a start point to an end point along a
 * five-point curve, fading in and out with staggered start delays. Subclasses call SetEffect to
 * build the particles. Update advances each particle every frame and drops it once it reports
 * finished. Each particle instantiates its own copy of go and destroys it at the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class PieceMoveEffect : MonoBehaviour {
	public GameObject go;

	private List<EffectOne> effect;

	private class EffectOne
	{
		private const float timeMax = 1f;
		private bool use;	// 使用中か.
		private float time;
		private float waitElapsed;	
		private float pauseElapsed;	
		private MeshRenderer mesh;
		private Color defColor;
		private float waitTime;
		private GameObject go;

		private Vector3[] movePos;

		public EffectOne()
		{
			use = false;
		}
		
		public void SetMove(Vector3 startPos, float angle, float rotation, Vector3 endPos, GameObject go, Color color, int no)
		{
			this.go = (GameObject)GameObject.Instantiate(go);
			use = true;
			time = 0;
			waitElapsed = 0;
			pauseElapsed = 0;
			// The particle index (0 to 7) staggers starts by 0.05 s each, so the last particle
			// waits 0.35 s.
			waitTime = no * 0.05f;
			mesh = this.go.GetComponent<MeshRenderer>();
			defColor = color;
			mesh.material.SetColor("_TintColor", defColor);

			movePos = new Vector3[5];

			// The direction on the XZ plane is stretched twofold along z and then rotated by
			// rotation; movePos[1] offsets the start by this vector.
			Vector3 effectV = new Vector3( Mathf.Cos( angle ), 0f, Mathf.Sin( angle ) );
			effectV.x *= 1f;
			effectV.z *= 2f;

			float cos = Mathf.Cos( rotation );
			float sin = Mathf.Sin( rotation );
			effectV = new Vector3( cos * effectV.x - sin * effectV.z, 0, sin * effectV.x + cos * effectV.z );

			movePos[0] = startPos;
			movePos[1] = startPos + effectV;

			// Rotating by -rotation undoes the earlier turn, so the end-side control point uses
			// the stretched vector as it was before rotation.
			cos = Mathf.Cos( -rotation );
			sin = Mathf.Sin( -rotation );
			// centerTmp is a random share, up to half, of the end-to-start vector. Its z and x are
			// swapped in with a sign flip to form the middle control point.
			Vector3 centerTmp = ( startPos - endPos ) * 0.5f * UnityEngine.Random.value;
			Vector3 center = new Vector3( endPos.x + centerTmp.z, startPos.y, startPos.z - centerTmp.x );

			effectV = new Vector3( cos * effectV.x - sin * effectV.z, 0, sin * effectV.x + cos * effectV.z );

			movePos[2] = center;
			movePos[3] = endPos + effectV;
			movePos[4] = endPos;
			this.go.transform.localPosition = startPos;
		}

		public bool Update()
		{
			if (!use)
				return ( use );

			// Until the delay passes, the particle stays at startPos and still reports itself
			// alive.
			if (waitElapsed <= waitTime)
			{
				waitElapsed += Time.deltaTime;
				return ( true );
			}
			float t = MyMath.Normalize( 0f, 1f, time );
			// Once t reaches 0.17 the particle pauses until pauseElapsed exceeds 0.4 minus its wait, so
			// later particles pause less.
			if( t >= 0.17f && pauseElapsed <= 0.4f - waitTime )
			{
				// For example, with waitTime 0.15 the pause lasts up to 0.25 s.
				pauseElapsed += Time.deltaTime;
				return true;
			}
			time += Time.deltaTime;
			t = MyMath.Normalize(0, 1f, time);
			go.transform.position = MyMath.BezierCurve( t, ref movePos );

			UpdateAlpha( t );

			t = MyMath.EaseTime(t);
			// When the eased time reaches exactly 1, the clone is destroyed and false tells the
			// owner's Update to remove this entry.
			if (t == 1f)
			{
				use = false;
				Destroy( go );
				return ( use );
			}
			return ( use );
		}

		private void UpdateAlpha( float t )
		{
			Color color = defColor;
			// Alpha changes only in the first and last eighth of t; in between, the tint keeps
			// defColor's alpha of 0.5 set by SetEffect.
			if (t < 0.125f)
			{
				color.a *= MyMath.Normalize( 0f, 0.125f, t );
			}
			else if (t > 0.875f)
			{
				color.a *= 1f - MyMath.Normalize( 0.875f, 1f, t );
			}
			mesh.material.SetColor("_TintColor", color);
		}
	};

	protected virtual void Start()
	{
		Init();
	}

	private void Init()
	{
		effect = new List<EffectOne>();
	}

	protected virtual void Update()
	{
		// Walks backwards so that removing an entry does not skip the next one.
		for (int i = effect.Count - 1; i >= 0; --i)
		{
			if (!effect[ i ].Update())
			{
				effect.Remove( effect[ i ] );
			}
		}
	}

	protected void SetEffect(Vector3 startPos, Vector3 endPos)
	{
		// Shared base rotation for the whole burst, between π/8 and 7π/8.
		float angle = Random.Range( Mathf.PI / 8, 7 * Mathf.PI / 8 );
		float redMax = 0.1875f;
		float greenMax = 0.25f;
		float blueMax = 0.5f;
		float r = Random.value * redMax;
		float g = Random.value * greenMax;
		float b = Random.value * blueMax;

		float rv = r;
		float gv = g;
		float bv = b;
		// Mixes the channels; for example, r 0.1, g 0.2 and b 0.4 become 0.0, 0.175 and 0.4375.
		r = 1.25f * rv + -0.125f * gv + -0.25f * bv;
		g = -0.25f * rv + 1.25f * gv + -0.125f *bv;
		b = -0.125f * rv + -0.25f * gv + 1.25f *bv;

		int[] mirror = new int[]
		{
			1, -1
		};

		int[] order = new int[]
		{
			0, 1, 2, 3, 4, 5, 6, 7
		};
		// shuffle.
		{
			// A Fisher–Yates shuffle, so a particle's direction is unrelated to its start delay.
			System.Random rng = new System.Random();
			int n = order.Length;
			while (n > 1) {
				n--;
				int k = rng.Next(n + 1);
				int value = order[k];
				order[k] = order[n];
				order[n] = value;
			}
		}
		// Two rings of eight particles, the second rotated by a quarter turn and mirrored.
		for (int ring = 0; ring < 2; ++ring)
		{
			Color col = new Color( r, g, b, 0.5f );
			for (int i = 0; i < 8; ++i)
			{
				EffectOne effectTmp = new EffectOne();
				float angleTmp = 2 * Mathf.PI * order[ i ] / 8;
				// Because i rather than order[i] sets the delay, both rings start their particles
				// on the same schedule.
				effectTmp.SetMove( startPos, angleTmp * mirror[ ring ], angle, endPos, go, col, i );
				effect.Add( effectTmp );
			}
			angle += Mathf.PI / 2;

			rv = r;
			gv = g;
			bv = b;
			// Before the second ring, two of the three mixed channels are replaced by their
			// maximum minus the current value, giving that ring a different colour.
			switch (Random.Range(0, 3))
			{
			case 0:
				r = redMax - rv;
				g = greenMax - gv;
				break;
			case 1:
				g = greenMax - gv;
				b = blueMax - bv;
				break;
			case 2:
				b = blueMax - bv;
				r = redMax - rv;
				break;
			default:
				break;
			}
		}
	}

	// 乱数で.
	private float GetColorValue( float average )
	{
		// The result lies between 0 and twice average.
		return ( Random.value * average * 2 );
	}
}
