/*
 * Pairs an object reference with a numeric weight.
 */
using Gardalor.Analysis;
public struct WeightedItem
{
	public ObjectRef Item;
	public double Weight;
}
