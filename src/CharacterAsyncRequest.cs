/*
 * An AsyncRequest that also carries a character UID.
 */
using Base;

public class CharacterAsyncRequest : AsyncRequest
{
    public int UID;
}
