/*
 * Gathers 25 named tables into one keyed collection, and gives each table the ReportOptions
 * instance when it is created. The parameterless constructor adds every table through the base
 * Add4 in a fixed order. Each SectionN accessor creates its table on first use and stores it in a
 * field, so the table added during construction is the same object the accessor returns later. A
 * second constructor also records a uint value exposed through Items.
 */
namespace Core
{
    using Sessions;
    using Handlers;
    using Models;

    public class ReportOptions : KeyedCollectionBase<INamedCollection>
    {
        /// <summary>
        /// Set only by the uint constructor through SetItems, so it stays 0 after the parameterless
        /// constructor.
        /// </summary>
        private uint items;
        private ComponentTable componentTable;
        private ChannelTable channelTable;
        private GroupTable groupTable;
        private BoneTable boneTable;
        private TextureTable textureTable;
        private ConnectorTable connectorTable;
        private MaterialTable materialTable;
        private SoundTable soundTable;
        private ShapeTable shapeTable;
        private ConnectorListTable connectorListTable;
        private SlotTable slotTable;
        private LabelList labelList;
        private ExporterTable exporterTable;
        private LightTable lightTable;
        private AnchorTable anchorTable;
        private ChannelListTable channelListTable;
        private SpriteTable spriteTable;
        private CameraTable cameraTable;
        private FontTable fontTable;
        private StyleTable styleTable;
        private LimitTable limitTable;
        private ScoreTable scoreTable;
        private SceneTable sceneTable;
        private NodeTable nodeTable;
        private ActorTable actorTable;

        public ReportOptions()
        {
            // Each SectionN call here is the first access and creates its table, so the base
            // collection holds those same instances. The 25 calls run in Section1..Section25
            // order, which fixes the order the tables are added in.
            base.Add4(this.Section1());
            base.Add4(this.Section2());
            base.Add4(this.Section3());
            base.Add4(this.Section4());
            base.Add4(this.Section5());
            base.Add4(this.Section6());
            base.Add4(this.Section7());
            base.Add4(this.Section8());
            base.Add4(this.Section9());
            base.Add4(this.Section10());
            base.Add4(this.Section11());
            base.Add4(this.Section12());
            base.Add4(this.Section13());
            base.Add4(this.Section14());
            base.Add4(this.Section15());
            base.Add4(this.Section16());
            base.Add4(this.Section17());
            base.Add4(this.Section18());
            base.Add4(this.Section19());
            base.Add4(this.Section20());
            base.Add4(this.Section21());
            base.Add4(this.Section22());
            base.Add4(this.Section23());
            base.Add4(this.Section24());
            base.Add4(this.Section25());
        }

        /// <summary>
        /// Declared with "new", so it hides a base member named Items and is only reached through a
        /// ReportOptions reference. It returns the stored uint, not a count of the tables.
        /// </summary>
        internal new uint Items() =>
            this.items;

        private void SetItems(uint value)
        {
            this.items = value;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so all 25 tables are already created and
        /// added before the value is stored.
        /// </summary>
        public ReportOptions(uint value) : this()
        {
            this.SetItems(value);
        }

        public ComponentTable Section1() =>
            this.componentTable ?? (this.componentTable = new ComponentTable(this));

        public ChannelTable Section2() =>
            this.channelTable ?? (this.channelTable = new ChannelTable(this));

        public GroupTable Section3() =>
            this.groupTable ?? (this.groupTable = new GroupTable(this));

        public BoneTable Section4() =>
            this.boneTable ?? (this.boneTable = new BoneTable(this));

        public TextureTable Section5() =>
            this.textureTable ?? (this.textureTable = new TextureTable(this));

        public ConnectorTable Section6() =>
            this.connectorTable ?? (this.connectorTable = new ConnectorTable(this));

        public MaterialTable Section7() =>
            this.materialTable ?? (this.materialTable = new MaterialTable(this));

        public SoundTable Section8() =>
            this.soundTable ?? (this.soundTable = new SoundTable(this));

        public ShapeTable Section9() =>
            this.shapeTable ?? (this.shapeTable = new ShapeTable(this));

        public ConnectorListTable Section10() =>
            this.connectorListTable ?? (this.connectorListTable = new ConnectorListTable(this));

        public SlotTable Section11() =>
            this.slotTable ?? (this.slotTable = new SlotTable(this));

        public LabelList Section12() =>
            this.labelList ?? (this.labelList = new LabelList(this));

        public ExporterTable Section13() =>
            this.exporterTable ?? (this.exporterTable = new ExporterTable(this));

        public LightTable Section14() =>
            this.lightTable ?? (this.lightTable = new LightTable(this));

        public AnchorTable Section15() =>
            this.anchorTable ?? (this.anchorTable = new AnchorTable(this));

        public CameraTable Section16() =>
            this.cameraTable ?? (this.cameraTable = new CameraTable(this));

        public ChannelListTable Section17() =>
            this.channelListTable ?? (this.channelListTable = new ChannelListTable(this));

        public FontTable Section18() =>
            this.fontTable ?? (this.fontTable = new FontTable(this));

        public SpriteTable Section19() =>
            this.spriteTable ?? (this.spriteTable = new SpriteTable(this));

        public ScoreTable Section20() =>
            this.scoreTable ?? (this.scoreTable = new ScoreTable(this));

        public SceneTable Section21() =>
            this.sceneTable ?? (this.sceneTable = new SceneTable(this));

        public NodeTable Section22() =>
            this.nodeTable ?? (this.nodeTable = new NodeTable(this));

        public StyleTable Section23() =>
            this.styleTable ?? (this.styleTable = new StyleTable(this));

        public ActorTable Section24() =>
            this.actorTable ?? (this.actorTable = new ActorTable(this));

        public LimitTable Section25() =>
            this.limitTable ?? (this.limitTable = new LimitTable(this));
    }
}
