// Plain stand-in for the scroll-view selection-group package (namespace ScrollView.SelectionGroup). The game
// imports the namespace but uses none of its members, so it holds one empty type for the namespace to exist.
namespace ScrollView.SelectionGroup
{
	public class SelectionGroup
	{
	}
}
