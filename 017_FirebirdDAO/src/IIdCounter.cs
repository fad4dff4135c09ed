/*
 * Hands out integer ids and checks whether an id is valid or reserved.
 */
using Gardalor;

internal interface IIdCounter
{
    int GetNextId();
    bool IsValidId(int id);
    bool IsReservedId(int id);
}
