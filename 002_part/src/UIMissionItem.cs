/*
 * Holds one mission row for data binding: description, progress both as a percentage and as
 * current and needed counts, completion, bar visibility, and an experience reward with its own
 * visibility flag.
 */
using UnityEngine;
using EZData;

public class UIMissionItem : Context
{
	/// <summary>
	/// Each value is a readonly Property&lt;T&gt; with a plain wrapper that goes through GetValue
	/// and SetValue, so writes reach any binding subscribed to that Property.
	/// </summary>
	readonly Property<string> _privateMissionDescProperty = new Property<string>();
	public Property<string> MissionDescProperty { get { return _privateMissionDescProperty; } }
	public string MissionDesc { get { return MissionDescProperty.GetValue(); } set { MissionDescProperty.SetValue(value); } }
	/// <summary>
	/// The percentage, current count and needed count are set independently; nothing here computes
	/// the percentage from the counts or sets MissionComplete when they meet.
	/// </summary>
	readonly Property<float> _privateMissionProgressPercentageProperty = new Property<float>();
	public Property<float> MissionProgressPercentageProperty { get { return _privateMissionProgressPercentageProperty; } }
	public float MissionProgressPercentage { get { return MissionProgressPercentageProperty.GetValue(); } set { MissionProgressPercentageProperty.SetValue(value); } }
	readonly Property<bool> _privateMissionCompleteProperty = new Property<bool>();
	public Property<bool> MissionCompleteProperty { get { return _privateMissionCompleteProperty; } }
	public bool MissionComplete { get { return MissionCompleteProperty.GetValue(); } set { MissionCompleteProperty.SetValue(value); } }
	readonly Property<int> _privateMissionProgressNumCurrentProperty = new Property<int>();
	public Property<int> MissionProgressNumCurrentProperty { get { return _privateMissionProgressNumCurrentProperty; } }
	public int MissionProgressNumCurrent { get { return MissionProgressNumCurrentProperty.GetValue(); } set { MissionProgressNumCurrentProperty.SetValue(value); } }
	readonly Property<int> _privateMissionProgressNumTotalNeededProperty = new Property<int>();
	public Property<int> MissionProgressNumTotalNeededProperty { get { return _privateMissionProgressNumTotalNeededProperty; } }
	public int MissionProgressNumTotalNeeded { get { return MissionProgressNumTotalNeededProperty.GetValue(); } set { MissionProgressNumTotalNeededProperty.SetValue(value); } }
	readonly Property<bool> _privateMissionProgressBarEnabledProperty = new Property<bool>();
	public Property<bool> MissionProgressBarEnabledProperty { get { return _privateMissionProgressBarEnabledProperty; } }
	public bool MissionProgressBarEnabled { get { return MissionProgressBarEnabledProperty.GetValue(); } set { MissionProgressBarEnabledProperty.SetValue(value); } }
	/// <summary>
	/// The reward amount and MissionExpShow are separate, so a reward can be held while it is
	/// hidden.
	/// </summary>
	readonly Property<int> _privateMissionExpRewardProperty = new Property<int>();
	public Property<int> MissionExpRewardProperty { get { return _privateMissionExpRewardProperty; } }
	public int MissionExpReward { get { return MissionExpRewardProperty.GetValue(); } set { MissionExpRewardProperty.SetValue(value); } }
	readonly Property<bool> _privateMissionExpShowProperty = new Property<bool>();
	public Property<bool> MissionExpShowProperty { get { return _privateMissionExpShowProperty; } }
	public bool MissionExpShow { get { return MissionExpShowProperty.GetValue(); } set { MissionExpShowProperty.SetValue(value); } }
	/// <summary>
	/// ShownToPlayer is a plain auto-property with no Property behind it, so no binding is notified
	/// when it changes; it holds state for the code that uses the item.
	/// </summary>
	public bool ShownToPlayer{ get; set; }

}
