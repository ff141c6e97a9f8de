/*
 * Static front for a battle character-detail popup. Register caches a character's name, type,
 * tribe, two skills and its summons on the CharaDetail view, keyed by unique id. Show later builds
 * the popup from that cache, alongside dimming the stage and disabling the particle overlay
 * camera. current holds the id on display so that repeated Show calls for it do nothing. Hide
 * clears current and reverses the overlay changes. While IsPrevent is set, both Show and Hide skip
 * their animations.
 */
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;

public static class CharaDetailPresentation
{
    public static bool IsPrevent { get; set; }


    /// <summary>
    /// Starts as null. Reset sets it to an empty string, and Show never stores null or empty ids.
    /// </summary>
    private static string current;
    public static string CurrentUqID
    {
        get { return current; }
    }

    public static void Reset()
    {
        current = string.Empty;
    }

    public static void DestroyAll()
    {
        Reset();
        EvdeMex.App.ReversiD.Battles.Views.CharaDetail.Destroy();
    }

    public static void Register(
        string uqid,
        string nameJP,
        int cardType,
        Tribe tribe,
        SkillType skillType1,
        string skillID1,
        int skillLV1,
        int skillLVMax1,
        string description1,
        SkillType skillType2,
        string skillID2,
        int skillLV2,
        int skillLVMax2,
        string description2,
        SummonsRegistory summonsRegistory)
    {
        EvdeMex.App.ReversiD.Battles.Views.CharaDetail.Instance.Cache(
            uqid,
            nameJP,
            cardType,
            tribe,
            skillType1: skillType1,
            skillID1: skillID1,
            skillLV1: skillLV1,
            skillLVMax1: skillLVMax1,
            description1: description1,
            skillType2: skillType2,
            skillID2: skillID2,
            skillLV2: skillLV2,
            skillLVMax2: skillLVMax2,
            description2: description2,
            summons: summonsRegistory.GetSummonedBySummonerUqId(uqid)
        );
    }

    public static void UnRegister(string uqid, SummonsRegistory summonsRegistory)
    {
        // Tells the view whether this id is itself a summoned unit.
        EvdeMex.App.ReversiD.Battles.Views.CharaDetail.Instance.RemoveCache(uqid, summonsRegistory.IsSummonedId(uqid));
    }

    public static void Show(string uqid, SummonsRegistory summonsRegistory)
    {
        if (IsPrevent)
        {
            return;
        }

        if (string.IsNullOrEmpty(uqid))
        {
            return;
        }

        // Showing the id already displayed does nothing, so the animation does not restart.
        if (current == uqid)
        {
            return;
        }
        current = uqid;

        UnityUtils.StartCoroutine(Routine2.Parallel(
            OverlayParticlesCamera.Enabled(false),
            Overlay2DCamera.ShadeStage(0.7f),
            EvdeMex.App.ReversiD.Battles.Views.CharaDetail.Instance
                .InitializeWithCache(uqid, summonsRegistory.GetSummonedBySummonerUqId(uqid))
                .Show(0.4f)
        ));
    }

    public static void Hide()
    {
        // Reset runs before the IsPrevent check, so even a blocked Hide clears current and lets
        // the next Show run.
        Reset();

        if (IsPrevent == true ||
            EvdeMex.App.ReversiD.Battles.Views.CharaDetail.IsShow == false)
        {
            return;
        }

        UnityUtils.StartCoroutine(Routine2.Parallel(
            OverlayParticlesCamera.Enabled(true),
            Overlay2DCamera.ShadeStage(0f),
            EvdeMex.App.ReversiD.Battles.Views.CharaDetail.Instance
                .Hide()
        ));
    }
}
