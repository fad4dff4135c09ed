using SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees;
using SyteLin.BeltaNo.DAL.Entities.Entity.Mifare;
using SyteLin.BeltaNo.DAL.Entities.Entity.Photo;
using SyteLin.BeltaNo.DAL.Entities.Entity.ScreenLayout;
namespace CalraTec {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.S" +
        "creenLayout")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ScreenLayoutInfo))]
    public class ScreenLayoutSaveData {
        
        private ScreenAspectRatio aspectRatioField;
        
        private bool aspectRatioFieldSpecified;
        
        private string nameField;
        
        private ScreenScaleMode scaleModeField;
        
        private bool scaleModeFieldSpecified;
        
        private bool showGridField;
        
        private bool showGridFieldSpecified;
        
        private bool showNameField;
        
        private bool showNameFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ScreenAspectRatio AspectRatio {
            get {
                return this.aspectRatioField;
            }
            set {
                this.aspectRatioField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AspectRatioSpecified {
            get {
                return this.aspectRatioFieldSpecified;
            }
            set {
                this.aspectRatioFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public ScreenScaleMode ScaleMode {
            get {
                return this.scaleModeField;
            }
            set {
                this.scaleModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScaleModeSpecified {
            get {
                return this.scaleModeFieldSpecified;
            }
            set {
                this.scaleModeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool ShowGrid {
            get {
                return this.showGridField;
            }
            set {
                this.showGridField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowGridSpecified {
            get {
                return this.showGridFieldSpecified;
            }
            set {
                this.showGridFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool ShowName {
            get {
                return this.showNameField;
            }
            set {
                this.showNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowNameSpecified {
            get {
                return this.showNameFieldSpecified;
            }
            set {
                this.showNameFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.S" +
        "creenLayout")]
    public class ScreenLayoutInfo : ScreenLayoutSaveData {
        
        private string idField;
        
        private ScreenCellTreeInfo rootCellField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public ScreenCellTreeInfo RootCell {
            get {
                return this.rootCellField;
            }
            set {
                this.rootCellField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.M" +
        "ifare")]
    public class AccessBits {
        
        private bool c1Field;
        
        private bool c1FieldSpecified;
        
        private bool c2Field;
        
        private bool c2FieldSpecified;
        
        private bool c3Field;
        
        private bool c3FieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool C1 {
            get {
                return this.c1Field;
            }
            set {
                this.c1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool C1Specified {
            get {
                return this.c1FieldSpecified;
            }
            set {
                this.c1FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool C2 {
            get {
                return this.c2Field;
            }
            set {
                this.c2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool C2Specified {
            get {
                return this.c2FieldSpecified;
            }
            set {
                this.c2FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool C3 {
            get {
                return this.c3Field;
            }
            set {
                this.c3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool C3Specified {
            get {
                return this.c3FieldSpecified;
            }
            set {
                this.c3FieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.M" +
        "ifare")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MifareProfileInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MifareProfileFullInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MifareProfileFullSaveData))]
    public class MifareProfileSaveData {
        
        private string descriptionField;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.M" +
        "ifare")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MifareProfileFullInfo))]
    public class MifareProfileFullSaveData : MifareProfileSaveData {
        
        private SectorAuthentication authenticationModeField;
        
        private bool authenticationModeFieldSpecified;
        
        private AccessBits block1Field;
        
        private BlockData block1DataTypeField;
        
        private bool block1DataTypeFieldSpecified;
        
        private AccessBits block2Field;
        
        private BlockData block2DataTypeField;
        
        private bool block2DataTypeFieldSpecified;
        
        private AccessBits block3Field;
        
        private BlockData block3DataTypeField;
        
        private bool block3DataTypeFieldSpecified;
        
        private string cardConfigurationKeyField;
        
        private string cardMasterKeyField;
        
        private bool classicEmissionModeField;
        
        private bool classicEmissionModeFieldSpecified;
        
        private bool classicEmissionTypeKeyField;
        
        private bool classicEmissionTypeKeyFieldSpecified;
        
        private string classicKeyAField;
        
        private string classicKeyBField;
        
        private bool classikControllerTypeKeyField;
        
        private bool classikControllerTypeKeyFieldSpecified;
        
        private bool isUsePlusKeyAField;
        
        private bool isUsePlusKeyAFieldSpecified;
        
        private AccessBits keyBlockField;
        
        private string level2SwitchKeyField;
        
        private string level3SwitchKeyField;
        
        private bool plusControllerTypeKeyField;
        
        private bool plusControllerTypeKeyFieldSpecified;
        
        private bool plusEmissionModeField;
        
        private bool plusEmissionModeFieldSpecified;
        
        private EmissionProtectionLevel plusEmissionProtectionLevelField;
        
        private bool plusEmissionProtectionLevelFieldSpecified;
        
        private bool plusEmissionTypeKeyField;
        
        private bool plusEmissionTypeKeyFieldSpecified;
        
        private string plusKeyAField;
        
        private string plusKeyBField;
        
        private int sectorNumberField;
        
        private bool sectorNumberFieldSpecified;
        
        private string sl1CardAuthenticationKeyField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public SectorAuthentication AuthenticationMode {
            get {
                return this.authenticationModeField;
            }
            set {
                this.authenticationModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AuthenticationModeSpecified {
            get {
                return this.authenticationModeFieldSpecified;
            }
            set {
                this.authenticationModeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public AccessBits Block1 {
            get {
                return this.block1Field;
            }
            set {
                this.block1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public BlockData Block1DataType {
            get {
                return this.block1DataTypeField;
            }
            set {
                this.block1DataTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Block1DataTypeSpecified {
            get {
                return this.block1DataTypeFieldSpecified;
            }
            set {
                this.block1DataTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public AccessBits Block2 {
            get {
                return this.block2Field;
            }
            set {
                this.block2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public BlockData Block2DataType {
            get {
                return this.block2DataTypeField;
            }
            set {
                this.block2DataTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Block2DataTypeSpecified {
            get {
                return this.block2DataTypeFieldSpecified;
            }
            set {
                this.block2DataTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public AccessBits Block3 {
            get {
                return this.block3Field;
            }
            set {
                this.block3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public BlockData Block3DataType {
            get {
                return this.block3DataTypeField;
            }
            set {
                this.block3DataTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Block3DataTypeSpecified {
            get {
                return this.block3DataTypeFieldSpecified;
            }
            set {
                this.block3DataTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public string CardConfigurationKey {
            get {
                return this.cardConfigurationKeyField;
            }
            set {
                this.cardConfigurationKeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public string CardMasterKey {
            get {
                return this.cardMasterKeyField;
            }
            set {
                this.cardMasterKeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool ClassicEmissionMode {
            get {
                return this.classicEmissionModeField;
            }
            set {
                this.classicEmissionModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ClassicEmissionModeSpecified {
            get {
                return this.classicEmissionModeFieldSpecified;
            }
            set {
                this.classicEmissionModeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public bool ClassicEmissionTypeKey {
            get {
                return this.classicEmissionTypeKeyField;
            }
            set {
                this.classicEmissionTypeKeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ClassicEmissionTypeKeySpecified {
            get {
                return this.classicEmissionTypeKeyFieldSpecified;
            }
            set {
                this.classicEmissionTypeKeyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=11)]
        public string ClassicKeyA {
            get {
                return this.classicKeyAField;
            }
            set {
                this.classicKeyAField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=12)]
        public string ClassicKeyB {
            get {
                return this.classicKeyBField;
            }
            set {
                this.classicKeyBField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public bool ClassikControllerTypeKey {
            get {
                return this.classikControllerTypeKeyField;
            }
            set {
                this.classikControllerTypeKeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ClassikControllerTypeKeySpecified {
            get {
                return this.classikControllerTypeKeyFieldSpecified;
            }
            set {
                this.classikControllerTypeKeyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public bool IsUsePlusKeyA {
            get {
                return this.isUsePlusKeyAField;
            }
            set {
                this.isUsePlusKeyAField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsUsePlusKeyASpecified {
            get {
                return this.isUsePlusKeyAFieldSpecified;
            }
            set {
                this.isUsePlusKeyAFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=15)]
        public AccessBits KeyBlock {
            get {
                return this.keyBlockField;
            }
            set {
                this.keyBlockField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=16)]
        public string Level2SwitchKey {
            get {
                return this.level2SwitchKeyField;
            }
            set {
                this.level2SwitchKeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=17)]
        public string Level3SwitchKey {
            get {
                return this.level3SwitchKeyField;
            }
            set {
                this.level3SwitchKeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public bool PlusControllerTypeKey {
            get {
                return this.plusControllerTypeKeyField;
            }
            set {
                this.plusControllerTypeKeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlusControllerTypeKeySpecified {
            get {
                return this.plusControllerTypeKeyFieldSpecified;
            }
            set {
                this.plusControllerTypeKeyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public bool PlusEmissionMode {
            get {
                return this.plusEmissionModeField;
            }
            set {
                this.plusEmissionModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlusEmissionModeSpecified {
            get {
                return this.plusEmissionModeFieldSpecified;
            }
            set {
                this.plusEmissionModeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public EmissionProtectionLevel PlusEmissionProtectionLevel {
            get {
                return this.plusEmissionProtectionLevelField;
            }
            set {
                this.plusEmissionProtectionLevelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlusEmissionProtectionLevelSpecified {
            get {
                return this.plusEmissionProtectionLevelFieldSpecified;
            }
            set {
                this.plusEmissionProtectionLevelFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public bool PlusEmissionTypeKey {
            get {
                return this.plusEmissionTypeKeyField;
            }
            set {
                this.plusEmissionTypeKeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlusEmissionTypeKeySpecified {
            get {
                return this.plusEmissionTypeKeyFieldSpecified;
            }
            set {
                this.plusEmissionTypeKeyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public string PlusKeyA {
            get {
                return this.plusKeyAField;
            }
            set {
                this.plusKeyAField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=23)]
        public string PlusKeyB {
            get {
                return this.plusKeyBField;
            }
            set {
                this.plusKeyBField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public int SectorNumber {
            get {
                return this.sectorNumberField;
            }
            set {
                this.sectorNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SectorNumberSpecified {
            get {
                return this.sectorNumberFieldSpecified;
            }
            set {
                this.sectorNumberFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=25)]
        public string Sl1CardAuthenticationKey {
            get {
                return this.sl1CardAuthenticationKeyField;
            }
            set {
                this.sl1CardAuthenticationKeyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.M" +
        "ifare")]
    public class MifareProfileFullInfo : MifareProfileFullSaveData {
        
        private string idField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.M" +
        "ifare")]
    public class MifareProfileInfo : MifareProfileSaveData {
        
        private string idField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.M" +
        "ifare")]
    public class UidKeyInfo {
        
        private string iCCIDField;
        
        private string keyField;
        
        private string uidField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string ICCID {
            get {
                return this.iCCIDField;
            }
            set {
                this.iCCIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string Uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.W" +
        "orkplace.VisitorsScoreboars")]
    public class WorkZoneVisitorsCountDTO {
        
        private int employeesCountField;
        
        private bool employeesCountFieldSpecified;
        
        private int guestsCountField;
        
        private bool guestsCountFieldSpecified;
        
        private int totalField;
        
        private bool totalFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int EmployeesCount {
            get {
                return this.employeesCountField;
            }
            set {
                this.employeesCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EmployeesCountSpecified {
            get {
                return this.employeesCountFieldSpecified;
            }
            set {
                this.employeesCountFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int GuestsCount {
            get {
                return this.guestsCountField;
            }
            set {
                this.guestsCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GuestsCountSpecified {
            get {
                return this.guestsCountFieldSpecified;
            }
            set {
                this.guestsCountFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int Total {
            get {
                return this.totalField;
            }
            set {
                this.totalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TotalSpecified {
            get {
                return this.totalFieldSpecified;
            }
            set {
                this.totalFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.W" +
        "orkplace.VisitorsScoreboars")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VisitorsScoreboardWorkplaceModuleInfo))]
    public class VisitorsScoreboardWorkplaceModuleSaveData {
        
        private byte[] backgroundColorField;
        
        private string captionField;
        
        private byte[] captionColorField;
        
        private byte[] employeesCountColorField;
        
        private byte[] employeesCountLabelColorField;
        
        private byte[] guestsCountColorField;
        
        private byte[] guestsCountLabelColorField;
        
        private byte[] totalVisitorsColorField;
        
        private byte[] totalVisitorsLabelColorField;
        
        private string workZoneIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true, Order=0)]
        public byte[] BackgroundColor {
            get {
                return this.backgroundColorField;
            }
            set {
                this.backgroundColorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string Caption {
            get {
                return this.captionField;
            }
            set {
                this.captionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true, Order=2)]
        public byte[] CaptionColor {
            get {
                return this.captionColorField;
            }
            set {
                this.captionColorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true, Order=3)]
        public byte[] EmployeesCountColor {
            get {
                return this.employeesCountColorField;
            }
            set {
                this.employeesCountColorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true, Order=4)]
        public byte[] EmployeesCountLabelColor {
            get {
                return this.employeesCountLabelColorField;
            }
            set {
                this.employeesCountLabelColorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true, Order=5)]
        public byte[] GuestsCountColor {
            get {
                return this.guestsCountColorField;
            }
            set {
                this.guestsCountColorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true, Order=6)]
        public byte[] GuestsCountLabelColor {
            get {
                return this.guestsCountLabelColorField;
            }
            set {
                this.guestsCountLabelColorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true, Order=7)]
        public byte[] TotalVisitorsColor {
            get {
                return this.totalVisitorsColorField;
            }
            set {
                this.totalVisitorsColorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true, Order=8)]
        public byte[] TotalVisitorsLabelColor {
            get {
                return this.totalVisitorsLabelColorField;
            }
            set {
                this.totalVisitorsLabelColorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=9)]
        public string WorkZoneID {
            get {
                return this.workZoneIDField;
            }
            set {
                this.workZoneIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.W" +
        "orkplace.VisitorsScoreboars")]
    public class VisitorsScoreboardWorkplaceModuleInfo : VisitorsScoreboardWorkplaceModuleSaveData {
        
        private string workZoneNameField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string WorkZoneName {
            get {
                return this.workZoneNameField;
            }
            set {
                this.workZoneNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.W" +
        "orkplace")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AcsConfiguratorInfo))]
    public class AcsConfiguratorSaveData {
        
        private PhotoOrder driverLicensePhotoField;
        
        private PhotoOrder foreignPassportPhotoField;
        
        private bool isShowPinCodeField;
        
        private bool isShowPinCodeFieldSpecified;
        
        private PhotoOrder passportPhotoField;
        
        private System.Nullable<DocumentType> useDefaultFIODocumentTypeField;
        
        private bool useDefaultFIODocumentTypeFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public PhotoOrder DriverLicensePhoto {
            get {
                return this.driverLicensePhotoField;
            }
            set {
                this.driverLicensePhotoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public PhotoOrder ForeignPassportPhoto {
            get {
                return this.foreignPassportPhotoField;
            }
            set {
                this.foreignPassportPhotoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool IsShowPinCode {
            get {
                return this.isShowPinCodeField;
            }
            set {
                this.isShowPinCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsShowPinCodeSpecified {
            get {
                return this.isShowPinCodeFieldSpecified;
            }
            set {
                this.isShowPinCodeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public PhotoOrder PassportPhoto {
            get {
                return this.passportPhotoField;
            }
            set {
                this.passportPhotoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public System.Nullable<DocumentType> UseDefaultFIODocumentType {
            get {
                return this.useDefaultFIODocumentTypeField;
            }
            set {
                this.useDefaultFIODocumentTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseDefaultFIODocumentTypeSpecified {
            get {
                return this.useDefaultFIODocumentTypeFieldSpecified;
            }
            set {
                this.useDefaultFIODocumentTypeFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.W" +
        "orkplace")]
    public class AcsConfiguratorInfo : AcsConfiguratorSaveData {
        
        private string idField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
}
