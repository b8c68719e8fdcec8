using System;
using System.Collections.Generic;
namespace Core
{
    public interface ITimestamp
    {
        long GetTicks();
    }
    public interface IResourceInfo
    {
        Sessions.NodeId GetLocation();
        int GetSize();
        /// <summary>
        /// Declares its own GetType beside object.GetType. A call through IResourceInfo reaches the
        /// implementation, while a call on an object-typed reference reaches object.GetType.
        /// </summary>
        Type GetType();
        Type GetKind();
    }
    public interface IHeaderSource
    {
        /// <summary>
        /// Keeps every value of a repeated header as one array per name. GetHeaders gives a single
        /// string per name.
        /// </summary>
        System.Collections.Generic.IDictionary<string, string[]> GetMultiHeaders();
        System.Collections.Generic.IDictionary<string, string> GetHeaders();
    }
    public interface IRequestHandler
    {
        /// <summary>
        /// context defaults to null, so implementations must accept a call made with only host and
        /// entity.
        /// </summary>
        void Handle(Logging.Host host, Entity entity, Context context = null);
    }
    public interface IAccountService
    {
        void SetActive(bool active, Action<bool> callback);
        void Sync();
        bool IsConnected();
        bool IsSwitchedOn();
        /// <summary>
        /// merger takes two byte arrays and returns the array that ends up under key.
        /// </summary>
        void Merge(string key, byte[] data, object state, Func<byte[], byte[], byte[]> merger);
        void Store(string key, object value);
        bool Delete(string key);
        event EventHandler Changed;
        event EventHandler Failed;
        string GetToken();
        string GetKey();
        void SetToken(string token);
    }
    /// <summary>
    /// Verbose is 999, above every other level, so any comparison by number places it after Info.
    /// </summary>
    [Serializable]
    internal enum LogLevel
    {
        Off=0,
        Debug=1,
        Info=2,
        Verbose=999
    }
    [Serializable]
    public enum ConfigFlag
    {
        Default = 0
    }
    /// <summary>
    /// None is 0, which is the default of an unset field, so a fresh ErrorCode reads as None.
    /// </summary>
    [Serializable]
    public enum ErrorCode
    {
        None=0,
        Unknown=1,
        InvalidArgument=2,
        NotFound=3,
        AlreadyExists=4,
        Timeout=5,
        NetworkError=6,
        Unauthorized=7,
        Forbidden=8,
        ServerError=9,
        Cancelled=10,
        Adjacent=11,
        BATTLEABLE=12,
        Basic=il,
        Blocked=14,
        COLLECTABLE=15,
        Captured=@in,
        Completed=17,
        Destroyed=18,
        Distant=19,
        Finished=20,
        Idle=iP,
        /// <summary>
        /// The end of a map item: the view rules delete it when it is styled so (Captured), and the
        /// world presenter then drops its view and rules (Inactive).
        /// </summary>
        Inactive=Captured,
        Linked=None,
        Producing=ip,
        REFILLABLE=25,
        Reachable=26,
        Ready=io,
        Removed=28,
        Reserved=29,
        UnderConstruction=il,
        Upgrading=31,
        Working=32,
        il=33,
        iN=34,
        @in=35,
        iO=36,
        io=37,
        iP=38,
        ip=39
    }
    /// <summary>
    /// Levels run 0 to 9 without gaps, so stepping by 1 stays on named values up to Level9; the
    /// values after Level9 continue from 10.
    /// </summary>
    [Serializable]
    public enum Quality
    {
        Level0=0,
        Level1=1,
        Level2=2,
        Level3=3,
        Level4=4,
        Level5=5,
        Level6=6,
        Level7=7,
        Level8=8,
        Level9=9,
        Active=10,
        Completed=11,
        Finished=12,
        Idle=13,
        Pending=14,
        ig=15,
        iH=16,
        ih=17,
        iI=18,
        ii=19,
        ij=20,
        ik=21
    }
    [Serializable]
    public enum Mode
    {
        Primary=0,
        Secondary=1,
        /// <summary>The object rules' name for Secondary (MainSequenceBehaviour's CategoryFilter): an object held for moving.</summary>
        Placement=Secondary,
        /// <summary>The timer rules' name for Primary (ComplexPipeline on a ResumeEvent): an object's normal mode, the one it starts in.</summary>
        iq=Primary,
        /// <summary>The timer rules' name for Secondary (SimplePipeline on a PauseEvent; WanderSequence holds an object in it).</summary>
        iR=Secondary
    }
    /// <summary>
    /// Values are spaced 200 apart. An int cast in between, say 300, has no name but still orders
    /// between Normal and High.
    /// </summary>
    public enum Priority
    {
        Low = 0,
        Normal = 200,
        High = 400,
        Success = 600
    }
    /// <summary>
    /// Backed by uint, from 0 to 150; a name that is another's twin leaves its own number without a
    /// name, so Enum.IsDefined tells which ones have one.
    /// </summary>
    public enum ShortcutKey : uint
    {
        Key0=0,
        Key1=1,
        Key2=2,
        Key3=3,
        Key4=4,
        Key5=5,
        Key6=6,
        Key7=7,
        Key8=8,
        Key9=9,
        Key10=10,
        Key11=11,
        Key12=12,
        Key13=13,
        Key14=14,
        Key15=15,
        Key16=16,
        Key17=17,
        Key18=18,
        Key19=19,
        Key20=20,
        Key21=21,
        Key22=22,
        Key23=23,
        Key24=24,
        Key25=25,
        Key26=26,
        Key27=27,
        Key28=28,
        Key29=29,
        Key30=30,
        Key31=31,
        Key32=32,
        Key33=33,
        Key34=34,
        Key35=35,
        Key36=36,
        Key37=37,
        Key38=38,
        Key39=39,
        Key40=40,
        Key41=41,
        Key42=42,
        Key43=43,
        Key44=44,
        Key45=45,
        Key46=46,
        Key47=47,
        Key48=48,
        Key49=49,
        Key50=50,
        Key51=51,
        Key52=52,
        Key53=53,
        Key54=54,
        Key55=55,
        Key56=56,
        Key57=57,
        Achievement=58,
        Action=59,
        Animal=60,
        Blocking=61,
        Boost=62,
        Builder=63,
        Building=64,
        Bush=65,
        Button=66,
        Completed=67,
        Component=68,
        /// <summary>PanelHost's name for Storable: the unit its ConnectRequest has CacheSession store.</summary>
        Connection=Storable,
        /// <summary>The trade menu's name for Action: EntityWidget takes an Action unit.</summary>
        Consumable=Action,
        Crop=71,
        Currency=72,
        Decoration=73,
        Deliverable=74,
        Empty=75,
        Exchange=76,
        Expansion=77,
        Factory=78,
        Fence=79,
        Flower=80,
        Food=81,
        Forager=82,
        Guard=83,
        Hero=84,
        Hive=85,
        Hunter=86,
        Keeper=87,
        Level=88,
        Locked=89,
        Market=90,
        Monument=91,
        Mover=92,
        Pearls=93,
        Pet=94,
        /// <summary>PanelHost's name for JN, the upgrade: ShowPopup's PlaceRequest has CacheSession.Fetch put the
        /// unit's block in the object's place, and a JN unit of a block gives one of a higher level
        /// (Block.FindHigherParent).</summary>
        Placement=JN,
        Plant=96,
        Pond=97,
        Predator=98,
        Primary=99,
        Production=100,
        Prop=101,
        /// <summary>The quest book's name for JS: RewardListLoader lists the quests that the branching rule runs.</summary>
        Quest=JS,
        Required=103,
        Resource=104,
        Road=105,
        Scavenger=106,
        Scout=107,
        Secondary=108,
        Shop=109,
        Soldier=110,
        Specialist=111,
        Standalone=112,
        Stock=113,
        Storable=114,
        /// <summary>The object rules' name for Building: WorldPresenter.RegisterBehaviour splits Structure
        /// three ways on the footprint's display name as CacheSession.Dispatch splits Building, and
        /// the rule set of each branch answers its timer rule (PatrolNodeSet's placement rules with Tz
        /// and the delete on Captured beside basicPolicy's move pipelines and demolition countdown,
        /// ShortNodeSet's without them beside releaseAfterCheckPolicy's move pipelines,
        /// ResourceNodeSet's none beside releasePolicy's construction).</summary>
        Structure=Building,
        TakeMeThere=116,
        Tertiary=117,
        Tree=118,
        Villager=119,
        Wall=120,
        Warrior=121,
        Worker=122,
        Workshop=123,
        JN=124,
        /// <summary>ValidatedActorEvent's name for Action: the trade menu's unit.</summary>
        Jn=Action,
        JO=126,
        Jo=127,
        JP=128,
        Jq=129,
        Jr=130,
        JS=131,
        JT=132,
        JV=133,
        Jv=134,
        // The shop slots that ShowEntry looks for are the Production slots ViewNavigator relays.
        JW=Production,
        Jy=136,
        jA=137,
        jB=138,
        jb=139,
        jC=140,
        jD=141,
        jE=142,
        je=143,
        jf=144,
        jh=145,
        jJ=146,
        jk=147,
        jL=148,
        jM=149,
        jN=150
    }
    /// <summary>
    /// Backed by uint with gaps (no 10, 11, 17 or 32, for example), so a cast number may have no
    /// name; Enum.IsDefined tells which ones do.
    /// </summary>
    public enum Keycode : uint
    {
        Code0=0,
        Code1=1,
        Code2=2,
        Code3=3,
        Code4=4,
        Code5=5,
        Code6=6,
        Code7=7,
        Code8=8,
        Code9=9,
        Code12=12,
        Code13=13,
        Code14=14,
        Code15=15,
        Code16=16,
        Code18=18,
        Code19=19,
        Code20=20,
        Code21=21,
        Code22=22,
        Code23=23,
        Code24=24,
        Code25=25,
        Code26=26,
        Code27=27,
        Code28=28,
        Code29=29,
        Code30=30,
        Code31=31,
        Code33=33,
        Code36=36,
        Code37=37,
        Code38=38,
        Code39=39,
        Code40=40,
        Code41=41,
        Code42=42,
        Code43=43,
        Code44=44,
        Code46=46,
        Code50=50,
        Code51=51,
        Code52=52,
        Code53=53,
        Code54=54,
        Code55=55,
        Code58=58,
        Code59=59,
        Code60=60,
        Code62=62,
        Code63=63,
        Code64=64,
        Code66=66,
        Code67=67,
        Code69=69,
        Code70=70,
        Code72=72,
        Code73=73,
        Code74=74,
        Code75=75,
        Code76=76,
        Code78=78,
        Code81=81,
        Code82=82,
        Code83=83,
        Code84=84,
        Code89=89,
        Code90=90,
        Code91=91,
        Code92=92,
        Code93=93,
        Code94=94,
        Code95=95,
        Code96=96,
        Code97=97,
        Code98=98,
        Code99=99,
        Code100=100,
        Code103=103,
        Code104=104,
        Code105=105,
        Code106=106,
        Code107=107,
        Code108=108,
        Code109=109,
        Code110=110,
        Code111=111,
        Code112=112,
        Code113=113,
        Code114=114,
        Code115=115,
        Code116=116,
        Code121=121,
        Code122=122,
        Code123=123,
        Code124=124,
        Code125=125,
        Code126=126,
        Code127=127,
        Code128=128,
        Code129=129,
        Code131=131,
        Code132=132,
        Code133=133,
        Code136=136,
        Code137=137,
        Code138=138,
        Code139=139,
        Code140=140,
        Code141=141,
        Code142=142,
        Code143=143,
        Code144=144,
        Code145=145,
        Code146=146,
        Code147=147,
        Code148=148,
        Code155=155,
        Code156=156,
        Code157=157,
        Code159=159,
        Code160=160,
        Code161=161,
        Code162=162,
        Code163=163,
        Code167=167,
        Code168=168,
        Code169=169,
        Code170=170,
        Code171=171,
        Code172=172,
        Code173=173,
        Code174=174,
        Code175=175,
        Code176=176,
        Code177=177,
        Code178=178,
        Code179=179,
        Code180=180,
        Code184=184,
        Code186=186,
        Code187=187,
        Code188=188,
        Code189=189,
        Code190=190,
        Code192=192,
        Code193=193,
        Code194=194,
        Code196=196,
        Code197=197,
        Code198=198,
        Code199=199,
        Code200=200,
        Code203=203,
        Code204=204,
        Code205=205,
        Code207=207,
        Code208=208,
        BeginTime=209,
        Bonus=210,
        Bonus2=211,
        Cooldown=212,
        Cost=213,
        Delay=214,
        Duration=215,
        EndTime=216,
        Health=217,
        Level=218,
        None=219,
        Penalty=220,
        /// <summary>The level reader's name for Kd (ItemTracker.OnTicksChanged): a record's value set, whose state is the new value.</summary>
        Primary=Kd,
        Progress=222,
        Rotation=223,
        Slot=224,
        Stage=225,
        Tier=226,
        Value=227,
        X=228,
        Y=229,
        jP=230,
        KC=231,
        Kd=232,
        Kf=233,
        KJ=234,
        KN=235,
        Kp=236,
        KQ=237,
        KR=238,
        KT=239,
        Kt=240,
        Ku=241,
        KW=242,
        Kw=243,
        KX=244,
        Kx=245,
        Ky=246,
        kA=247,
        ka=248,
        kF=249,
        kf=250,
        kJ=251,
        kj=252,
        kk=253,
        ko=254,
        kQ=255,
        kq=256,
        kS=257,
        kv=258,
        kW=259,
        kw=260,
        kx=261,
        kz=262,
        La=263,
        Lb=264,
        LF=265,
        Lf=266,
        Lm=267,
        Ln=268
    }
    public interface ISceneLoader : IDisposable
    {
        void Load(Action<bool> callback, Func<string, Archive.PriceTier, bool> visitor);
        void Unload(IEnumerable<string> idPrefixes);
        void LoadAll(IEnumerable<string> idPrefixes, Action<Archive.PurchaseStatus, IEnumerable<TextEntry>> callback);
        void Find(string uniqueId, int ordinal, string versioncolumnid);
        event Action<Archive.PurchaseStatus, Archive.SyncOptions> Progress;
        /// <summary>
        /// The event has a Func type, so with several subscribers an invocation returns only the
        /// last handler's result.
        /// </summary>
        event Func<string, string, string, Archive.SyncOptions> Resolver;
        void Start();
    }
}
