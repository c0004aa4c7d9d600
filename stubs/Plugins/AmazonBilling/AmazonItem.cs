// Stand-in for the Amazon in-app purchasing plugin's item data: the game only counts these; none is ever made here.
public class AmazonItem
{
}
