/*
 * Builds a field of translucent hexagon images as children and keeps it flickering. Reset lays out
 * a staggered grid, leaves out a fixed cluster of cells around the middle, and starts each cell
 * randomly shown or hidden with its own countdown. Update counts every cell down, toggles it when
 * its timer runs out, and scales it in and out over easeTime at each end. Lock lets cells that are
 * mid-transition finish, then holds each one at full scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-cell state read by HexGrid: timer counts down from lifetime, and rectTransform is what gets
/// scaled during the eases.
/// </summary>
public class Hexagon : MonoBehaviour {
	public float timer;
	public float lifetime;
	public RectTransform rectTransform;
	public float activePercent = 0.2f;
	public float changeTime = 20f;
}

public class HexGrid : MonoBehaviour {

	public float radius = 60f;
	public float padding = 5f;
	public int rows = 5;
	public int columns = 10;
	public float activePercent = 0.2f;
	public float changeTime = 20f;
	public Color color = new Color(79/255f, 152/255f, 251/255f, 0.25f);
	public float easeTime = 0.25f;

	private List<Hexagon> _cells = new List<Hexagon>();
	/// <summary>
	/// Grid coordinates (column, row) that Reset must not fill; pairs outside the grid simply never
	/// match.
	/// </summary>
	private HashSet<KeyValuePair<int, int>> skipOffsets = new HashSet<KeyValuePair<int, int>>();
	private bool locked = false;

	// Use this for initialization
	void Start () {
		Reset();
	}

	public void Lock () {
		locked = true;
	}

	public void Reset () {
		locked = false;

		// Rebuilds from scratch, so calling Reset again replaces the old cells and skip set with
		// ones built for the current settings.
		foreach (Hexagon hexagon in _cells) {
			Destroy(hexagon.gameObject);
		}
		skipOffsets.Clear();
		_cells.Clear();

		float w = radius * 2;
		float h = w * Mathf.Sqrt(3)/2;
		// With the defaults, spacingX = (60 + 2.5) × 2 = 125 and spacingY ≈ 108.3. Columns then
		// step 187.5 apart and each row sits 54.1 lower. Odd rows shift 93.75 right and hold one
		// cell fewer, which interlocks the hexagons.
		float spacingX = (radius + padding/2) * 2;
		float spacingY = spacingX * Mathf.Sqrt(3)/2;

		// The skipped cluster centres on column columns/2 − 1 and row rows/2, which is (4, 2) with
		// the defaults.
		int skipX = columns/2 - 1;
		int skipY = rows / 2;
		Skip(skipX, skipY);
		Skip(skipX, skipY - 1);
		Skip(skipX, skipY + 1);
		Skip(skipX + 1, skipY - 1);
		Skip(skipX + 1, skipY + 1);
		Skip(skipX, skipY - 2);
		Skip(skipX, skipY + 2);
		Skip(skipX, skipY - 3);
		Skip(skipX, skipY + 3);
		Skip(skipX + 1, skipY - 3);
		Skip(skipX + 1, skipY + 3);
		Skip(skipX, skipY - 4);
		Skip(skipX, skipY + 4);
		Skip(skipX - 1, skipY);
		Skip(skipX - 1, skipY + 2);
		Skip(skipX - 1, skipY - 2);
		Skip(skipX + 1, skipY);
		Skip(skipX + 1, skipY + 2);
		Skip(skipX + 1, skipY - 2);

		Sprite hex = Resources.Load<Sprite>("UI/Common/Hexagon");

		// These offsets centre the grid on the parent. With the defaults, totalWidth is 9 × 187.5
		// = 1687.5, so x starts at −843.75, and rows run from +108.3 down to −108.3.
		float totalWidth = (columns-1)*spacingX * 1.5f;
		float totalHeight = (rows-1)*-spacingY/2;
		float offsetX = -totalWidth/2;
		float offsetY = -totalHeight/2;

		for (int y = 0; y < rows; ++y) {
			float oddOffset = y%2 * 0.75f * spacingX;
			for (int x = 0; x < columns - (y%2); ++x) {
				if (ShouldSkip(x, y)) {
					continue;
				}

				GameObject go = new GameObject("Cell_" + y + "_" + x);
				go.transform.SetParent(transform, false);
				RectTransform rt = go.AddComponent<RectTransform>();
				Image image = go.AddComponent<Image>();
				image.sprite = hex;
				image.color = color;
				go.AddComponent<CanvasGroup>();

				Hexagon hexagon = go.AddComponent<Hexagon>();
				hexagon.rectTransform = rt;
				rt.sizeDelta = new Vector2(w, h);
				rt.anchoredPosition = new Vector2(offsetX + x*spacingX*1.5f + oddOffset, offsetY + y*-spacingY/2);
				_cells.Add(hexagon);

				// Each cell is shown with probability activePercent. Lifetime is 1 + 2 × easeTime
				// plus a random share of changeTime weighted by the state's percent. With the
				// defaults, a shown cell lasts 1.5 to 5.5 s and a hidden one 1.5 to 17.5 s.
				go.SetActive(Random.value <= activePercent);
				float percent = go.activeSelf ? activePercent : 1f - activePercent;
				hexagon.lifetime = 1 + easeTime * 2 + changeTime * Random.value * percent;
				hexagon.timer = hexagon.lifetime;
			}
		}
	}

	private void Skip (int x, int y) {
		skipOffsets.Add(new KeyValuePair<int, int>(x, y));
	}

	private bool ShouldSkip (int x, int y) {
		return skipOffsets.Contains(new KeyValuePair<int, int>(x, y));
	}

	private void ApplyState (Hexagon hexagon, float state) {
		// Eases the 0..1 progress with 1 − (1 − s)², so 0.5 becomes 0.75.
		state = 1 - Mathf.Pow(1-state, 2);
		hexagon.rectTransform.localScale = new Vector3(state, state, 0);
	}

	// Update is called once per frame
	void Update () {
		for (int i = 0; i < _cells.Count; i ++) {
			// While locked, cells sitting fully between their two eases are left alone. Cells that
			// are easing keep running, toggle, ease back in, and then freeze as well.
			if (locked && (_cells[i].timer >= easeTime && _cells[i].timer <= _cells[i].lifetime - easeTime)) {
				continue;
			}
			Hexagon hexagon = _cells[i];
			hexagon.timer -= Time.deltaTime;
			if (hexagon.timer <= 0) {
				hexagon.rectTransform.gameObject.SetActive(!hexagon.rectTransform.gameObject.activeSelf);
				float percent = hexagon.rectTransform.gameObject.activeSelf ? activePercent : 1f - activePercent;
				hexagon.lifetime = 1 + easeTime * 2 + changeTime * Random.value * percent;
				hexagon.timer = hexagon.lifetime;
			} else if (hexagon.timer < easeTime) {
				ApplyState(hexagon, hexagon.timer/easeTime);
			} else if (hexagon.timer > hexagon.lifetime - easeTime) {
				ApplyState(hexagon, (hexagon.lifetime - hexagon.timer)/easeTime);
			} else {
				ApplyState(hexagon, 1f);
			}
		}
	}
}
