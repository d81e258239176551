using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DungeonTests
{
	[Fact]
	public void StartBuildsTheMapAndShowsTheStartRoomAndHud()
	{
		Game game = Play.New();
		string output = game.ToDungeon();
		Assert.Matches(new Regex("^[=#SBwA]{9}\n([=#SBwA]{9}\n){6}$", RegexOptions.Multiline), output);
		Assert.Contains("level:\nexp:\n1\n0.00%\nAtt. Rating:\nDef. Rating:\ngold:\n", game.Screen());
		s2df_main_cam main = Camera.main.GetComponent<s2df_main_cam>();
		Vector2 center = main.get_room_center();
		Vector3 hero = main.player_heroes[0].transform.position;
		Assert.True(Mathf.Abs(hero.x - center.x) < 0.5f && Mathf.Abs(hero.y - center.y) < 0.5f);
		int doors = 0;
		foreach(Transform t in main.get_current_room_obj().transform)
		{
			door d = t.GetComponent<door>();
			if(d)	Assert.False(d.blocker.activeSelf);
			if(d)	doors++;
		}
		Assert.InRange(doors, 1, 4);
	}
}
