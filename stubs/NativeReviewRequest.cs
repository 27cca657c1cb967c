// Stand-in for the system's review prompt: prints that it was asked.
using UnityEngine;

public static class NativeReviewRequest
{
    public static void RequestReview() => Debug.Log("[Review] RequestReview");
}
