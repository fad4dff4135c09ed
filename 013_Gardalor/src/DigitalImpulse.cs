/*
 * Plain data holder with two public integer fields, Level and Duration.
 */
namespace Gardalor;

public class DigitalImpulse
{
    public int Level;
    public int Duration;
}
