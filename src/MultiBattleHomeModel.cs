/*
 * Holds the multi battle home data: a list of scheduled events and the user's win and winning
 * streak totals.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MultiBattleHomeModel
{
    [DataMember(Name = "schedule")]
    public MultiBattleScheduleModel[] Schedule;
    [DataMember(Name = "user_data")]
    public MultiBattleUserDataModel UserData;
}
