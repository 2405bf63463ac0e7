using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Feats worked out from a save's level records. "AllAllPix" is the share of every pigment (five a
/// level) of every level in LevelMappingScript that the save has collected. A feat that reaches
/// 100 percent is recorded in the current save's Feats list.
/// </summary>
public class Achievement {
	public string name;
	public float percent;

	Dictionary<string, Achievement> achievements;

	public void init() {
		achievements = new Dictionary<string, Achievement>();
		achievements["AllAllPix"] = new Achievement { name = "AllAllPix" };
	}

	public Dictionary<string, Achievement> getAllAchievements(bool calculate, List<Level> levels) {
		if (calculate) { calculateAllAchievements(levels, false); }
		return achievements;
	}

	public Achievement getAchievementByName(string name, bool calculate, List<Level> levels) {
		if (calculate) { calculateAllAchievements(levels, false); }
		Achievement a;
		return achievements.TryGetValue(name, out a) ? a : null;
	}

	/// <summary>
	/// A level's pigments are the best of its normal and hard runs, five at most. Feats go to the
	/// current save only when these are its levels.
	/// </summary>
	public void calculateAllAchievements(List<Level> levels, bool log) {
		int total = LevelMappingScript.mapping.GetLength(0) * 5;
		int got = 0;
		for (int i = 0; i < LevelMappingScript.mapping.GetLength(0); i++) {
			Level level = levels.Find(l => l.id == LevelMappingScript.mapping[i, 0]);
			if (level != null) { got += Mathf.Clamp(Mathf.Max(level.normal_pigments, level.hard_pigments), 0, 5); }
		}
		Achievement all = achievements["AllAllPix"];
		all.percent = got * 100f / total;

		foreach (Achievement a in achievements.Values) {
			if (log) { Debug.Log(a); }
			SaveScript save = MainScript.m_instance ? MainScript.m_instance.saveHandler : null;
			if (a.percent >= 100 && save != null && save.Levels == levels && !save.Feats.Exists(f => f.id == a.name)) {
				save.Feats.Add(new Feat(a.name));
			}
		}
	}

	public override string ToString() {
		return name + ": " + percent.ToString("0") + "%";
	}
}
