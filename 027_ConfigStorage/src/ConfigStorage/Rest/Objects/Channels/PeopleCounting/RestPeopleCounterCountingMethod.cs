/*
 * Names two people-counting modes, numbered 0 and 1 in declaration order.
 */
using Gardalor.Config;

namespace ConfigStorage.Rest.Objects.Channels.PeopleCounting
{
    enum RestPeopleCounterCountingMethod
    {
        SinglePeople,
        MultiplePeople
    }
}
