/*
 * Carries a lesson result: the reward items given and an int array read from the key new.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class LessonResultModel
{
    [DataMember(Name = "reward")]
    public UserRewardItem[] Items;
    [DataMember(Name = "new")]
    public int[] News;
}
