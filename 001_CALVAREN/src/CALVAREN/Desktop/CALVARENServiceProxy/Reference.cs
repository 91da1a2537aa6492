namespace CALVAREN.Desktop.CALVARENServiceProxy {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AccountRuleDefinition", Namespace="http://services.agresso.com/CALVARENService/CALVARENService")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public sealed class AccountRuleDefinition : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RuleNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PeriodFromField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PeriodToField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim1IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim1FlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim1DefaultValField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim1MatrixField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim1RelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim1RelIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim2IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim2FlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim2DefaultValField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim2MatrixField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim2RelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim2RelIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim3IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim3FlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim3DefaultValField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim3MatrixField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim3RelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim3RelIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim4IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim4FlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim4DefaultValField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim4MatrixField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim4RelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim4RelIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim5Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim5IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim5FlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim5DefaultValField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim5MatrixField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim5RelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim5RelIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim6Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim6IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim6FlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim6DefaultValField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim6MatrixField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim6RelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim6RelIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim7Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim7IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim7FlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim7DefaultValField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim7MatrixField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim7RelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Dim7RelIdField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Account {
            get {
                return this.AccountField;
            }
            set {
                if ((object.ReferenceEquals(this.AccountField, value) != true)) {
                    this.AccountField = value;
                    this.RaisePropertyChanged("Account");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string RuleName {
            get {
                return this.RuleNameField;
            }
            set {
                if ((object.ReferenceEquals(this.RuleNameField, value) != true)) {
                    this.RuleNameField = value;
                    this.RaisePropertyChanged("RuleName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Type {
            get {
                return this.TypeField;
            }
            set {
                if ((object.ReferenceEquals(this.TypeField, value) != true)) {
                    this.TypeField = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string PeriodFrom {
            get {
                return this.PeriodFromField;
            }
            set {
                if ((object.ReferenceEquals(this.PeriodFromField, value) != true)) {
                    this.PeriodFromField = value;
                    this.RaisePropertyChanged("PeriodFrom");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string PeriodTo {
            get {
                return this.PeriodToField;
            }
            set {
                if ((object.ReferenceEquals(this.PeriodToField, value) != true)) {
                    this.PeriodToField = value;
                    this.RaisePropertyChanged("PeriodTo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string Dim1 {
            get {
                return this.Dim1Field;
            }
            set {
                if ((object.ReferenceEquals(this.Dim1Field, value) != true)) {
                    this.Dim1Field = value;
                    this.RaisePropertyChanged("Dim1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string Dim1Id {
            get {
                return this.Dim1IdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim1IdField, value) != true)) {
                    this.Dim1IdField = value;
                    this.RaisePropertyChanged("Dim1Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string Dim1Flag {
            get {
                return this.Dim1FlagField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim1FlagField, value) != true)) {
                    this.Dim1FlagField = value;
                    this.RaisePropertyChanged("Dim1Flag");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string Dim1DefaultVal {
            get {
                return this.Dim1DefaultValField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim1DefaultValField, value) != true)) {
                    this.Dim1DefaultValField = value;
                    this.RaisePropertyChanged("Dim1DefaultVal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string Dim1Matrix {
            get {
                return this.Dim1MatrixField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim1MatrixField, value) != true)) {
                    this.Dim1MatrixField = value;
                    this.RaisePropertyChanged("Dim1Matrix");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string Dim1Rel {
            get {
                return this.Dim1RelField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim1RelField, value) != true)) {
                    this.Dim1RelField = value;
                    this.RaisePropertyChanged("Dim1Rel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string Dim1RelId {
            get {
                return this.Dim1RelIdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim1RelIdField, value) != true)) {
                    this.Dim1RelIdField = value;
                    this.RaisePropertyChanged("Dim1RelId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string Dim2 {
            get {
                return this.Dim2Field;
            }
            set {
                if ((object.ReferenceEquals(this.Dim2Field, value) != true)) {
                    this.Dim2Field = value;
                    this.RaisePropertyChanged("Dim2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string Dim2Id {
            get {
                return this.Dim2IdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim2IdField, value) != true)) {
                    this.Dim2IdField = value;
                    this.RaisePropertyChanged("Dim2Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public string Dim2Flag {
            get {
                return this.Dim2FlagField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim2FlagField, value) != true)) {
                    this.Dim2FlagField = value;
                    this.RaisePropertyChanged("Dim2Flag");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string Dim2DefaultVal {
            get {
                return this.Dim2DefaultValField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim2DefaultValField, value) != true)) {
                    this.Dim2DefaultValField = value;
                    this.RaisePropertyChanged("Dim2DefaultVal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public string Dim2Matrix {
            get {
                return this.Dim2MatrixField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim2MatrixField, value) != true)) {
                    this.Dim2MatrixField = value;
                    this.RaisePropertyChanged("Dim2Matrix");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=17)]
        public string Dim2Rel {
            get {
                return this.Dim2RelField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim2RelField, value) != true)) {
                    this.Dim2RelField = value;
                    this.RaisePropertyChanged("Dim2Rel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=18)]
        public string Dim2RelId {
            get {
                return this.Dim2RelIdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim2RelIdField, value) != true)) {
                    this.Dim2RelIdField = value;
                    this.RaisePropertyChanged("Dim2RelId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=19)]
        public string Dim3 {
            get {
                return this.Dim3Field;
            }
            set {
                if ((object.ReferenceEquals(this.Dim3Field, value) != true)) {
                    this.Dim3Field = value;
                    this.RaisePropertyChanged("Dim3");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=20)]
        public string Dim3Id {
            get {
                return this.Dim3IdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim3IdField, value) != true)) {
                    this.Dim3IdField = value;
                    this.RaisePropertyChanged("Dim3Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=21)]
        public string Dim3Flag {
            get {
                return this.Dim3FlagField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim3FlagField, value) != true)) {
                    this.Dim3FlagField = value;
                    this.RaisePropertyChanged("Dim3Flag");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=22)]
        public string Dim3DefaultVal {
            get {
                return this.Dim3DefaultValField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim3DefaultValField, value) != true)) {
                    this.Dim3DefaultValField = value;
                    this.RaisePropertyChanged("Dim3DefaultVal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=23)]
        public string Dim3Matrix {
            get {
                return this.Dim3MatrixField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim3MatrixField, value) != true)) {
                    this.Dim3MatrixField = value;
                    this.RaisePropertyChanged("Dim3Matrix");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=24)]
        public string Dim3Rel {
            get {
                return this.Dim3RelField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim3RelField, value) != true)) {
                    this.Dim3RelField = value;
                    this.RaisePropertyChanged("Dim3Rel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=25)]
        public string Dim3RelId {
            get {
                return this.Dim3RelIdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim3RelIdField, value) != true)) {
                    this.Dim3RelIdField = value;
                    this.RaisePropertyChanged("Dim3RelId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=26)]
        public string Dim4 {
            get {
                return this.Dim4Field;
            }
            set {
                if ((object.ReferenceEquals(this.Dim4Field, value) != true)) {
                    this.Dim4Field = value;
                    this.RaisePropertyChanged("Dim4");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=27)]
        public string Dim4Id {
            get {
                return this.Dim4IdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim4IdField, value) != true)) {
                    this.Dim4IdField = value;
                    this.RaisePropertyChanged("Dim4Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=28)]
        public string Dim4Flag {
            get {
                return this.Dim4FlagField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim4FlagField, value) != true)) {
                    this.Dim4FlagField = value;
                    this.RaisePropertyChanged("Dim4Flag");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=29)]
        public string Dim4DefaultVal {
            get {
                return this.Dim4DefaultValField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim4DefaultValField, value) != true)) {
                    this.Dim4DefaultValField = value;
                    this.RaisePropertyChanged("Dim4DefaultVal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=30)]
        public string Dim4Matrix {
            get {
                return this.Dim4MatrixField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim4MatrixField, value) != true)) {
                    this.Dim4MatrixField = value;
                    this.RaisePropertyChanged("Dim4Matrix");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=31)]
        public string Dim4Rel {
            get {
                return this.Dim4RelField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim4RelField, value) != true)) {
                    this.Dim4RelField = value;
                    this.RaisePropertyChanged("Dim4Rel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=32)]
        public string Dim4RelId {
            get {
                return this.Dim4RelIdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim4RelIdField, value) != true)) {
                    this.Dim4RelIdField = value;
                    this.RaisePropertyChanged("Dim4RelId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=33)]
        public string Dim5 {
            get {
                return this.Dim5Field;
            }
            set {
                if ((object.ReferenceEquals(this.Dim5Field, value) != true)) {
                    this.Dim5Field = value;
                    this.RaisePropertyChanged("Dim5");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=34)]
        public string Dim5Id {
            get {
                return this.Dim5IdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim5IdField, value) != true)) {
                    this.Dim5IdField = value;
                    this.RaisePropertyChanged("Dim5Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=35)]
        public string Dim5Flag {
            get {
                return this.Dim5FlagField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim5FlagField, value) != true)) {
                    this.Dim5FlagField = value;
                    this.RaisePropertyChanged("Dim5Flag");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=36)]
        public string Dim5DefaultVal {
            get {
                return this.Dim5DefaultValField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim5DefaultValField, value) != true)) {
                    this.Dim5DefaultValField = value;
                    this.RaisePropertyChanged("Dim5DefaultVal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=37)]
        public string Dim5Matrix {
            get {
                return this.Dim5MatrixField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim5MatrixField, value) != true)) {
                    this.Dim5MatrixField = value;
                    this.RaisePropertyChanged("Dim5Matrix");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=38)]
        public string Dim5Rel {
            get {
                return this.Dim5RelField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim5RelField, value) != true)) {
                    this.Dim5RelField = value;
                    this.RaisePropertyChanged("Dim5Rel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=39)]
        public string Dim5RelId {
            get {
                return this.Dim5RelIdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim5RelIdField, value) != true)) {
                    this.Dim5RelIdField = value;
                    this.RaisePropertyChanged("Dim5RelId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=40)]
        public string Dim6 {
            get {
                return this.Dim6Field;
            }
            set {
                if ((object.ReferenceEquals(this.Dim6Field, value) != true)) {
                    this.Dim6Field = value;
                    this.RaisePropertyChanged("Dim6");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=41)]
        public string Dim6Id {
            get {
                return this.Dim6IdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim6IdField, value) != true)) {
                    this.Dim6IdField = value;
                    this.RaisePropertyChanged("Dim6Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=42)]
        public string Dim6Flag {
            get {
                return this.Dim6FlagField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim6FlagField, value) != true)) {
                    this.Dim6FlagField = value;
                    this.RaisePropertyChanged("Dim6Flag");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=43)]
        public string Dim6DefaultVal {
            get {
                return this.Dim6DefaultValField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim6DefaultValField, value) != true)) {
                    this.Dim6DefaultValField = value;
                    this.RaisePropertyChanged("Dim6DefaultVal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=44)]
        public string Dim6Matrix {
            get {
                return this.Dim6MatrixField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim6MatrixField, value) != true)) {
                    this.Dim6MatrixField = value;
                    this.RaisePropertyChanged("Dim6Matrix");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=45)]
        public string Dim6Rel {
            get {
                return this.Dim6RelField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim6RelField, value) != true)) {
                    this.Dim6RelField = value;
                    this.RaisePropertyChanged("Dim6Rel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=46)]
        public string Dim6RelId {
            get {
                return this.Dim6RelIdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim6RelIdField, value) != true)) {
                    this.Dim6RelIdField = value;
                    this.RaisePropertyChanged("Dim6RelId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=47)]
        public string Dim7 {
            get {
                return this.Dim7Field;
            }
            set {
                if ((object.ReferenceEquals(this.Dim7Field, value) != true)) {
                    this.Dim7Field = value;
                    this.RaisePropertyChanged("Dim7");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=48)]
        public string Dim7Id {
            get {
                return this.Dim7IdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim7IdField, value) != true)) {
                    this.Dim7IdField = value;
                    this.RaisePropertyChanged("Dim7Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=49)]
        public string Dim7Flag {
            get {
                return this.Dim7FlagField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim7FlagField, value) != true)) {
                    this.Dim7FlagField = value;
                    this.RaisePropertyChanged("Dim7Flag");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=50)]
        public string Dim7DefaultVal {
            get {
                return this.Dim7DefaultValField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim7DefaultValField, value) != true)) {
                    this.Dim7DefaultValField = value;
                    this.RaisePropertyChanged("Dim7DefaultVal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=51)]
        public string Dim7Matrix {
            get {
                return this.Dim7MatrixField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim7MatrixField, value) != true)) {
                    this.Dim7MatrixField = value;
                    this.RaisePropertyChanged("Dim7Matrix");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=52)]
        public string Dim7Rel {
            get {
                return this.Dim7RelField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim7RelField, value) != true)) {
                    this.Dim7RelField = value;
                    this.RaisePropertyChanged("Dim7Rel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=53)]
        public string Dim7RelId {
            get {
                return this.Dim7RelIdField;
            }
            set {
                if ((object.ReferenceEquals(this.Dim7RelIdField, value) != true)) {
                    this.Dim7RelIdField = value;
                    this.RaisePropertyChanged("Dim7RelId");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AccountRulesResponse", Namespace="http://services.agresso.com/CALVARENService/CALVARENService")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public sealed class AccountRulesResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<AccountRuleDefinition> ValuesField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Collections.Generic.List<AccountRuleDefinition> Values {
            get {
                return this.ValuesField;
            }
            set {
                if ((object.ReferenceEquals(this.ValuesField, value) != true)) {
                    this.ValuesField = value;
                    this.RaisePropertyChanged("Values");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AlternativeClientsDefinition", Namespace="http://services.agresso.com/CALVARENService/CALVARENService")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public sealed class AlternativeClientsDefinition : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CustomerClientField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExchRateClientField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SuppClientField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string CustomerClient {
            get {
                return this.CustomerClientField;
            }
            set {
                if ((object.ReferenceEquals(this.CustomerClientField, value) != true)) {
                    this.CustomerClientField = value;
                    this.RaisePropertyChanged("CustomerClient");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ExchRateClient {
            get {
                return this.ExchRateClientField;
            }
            set {
                if ((object.ReferenceEquals(this.ExchRateClientField, value) != true)) {
                    this.ExchRateClientField = value;
                    this.RaisePropertyChanged("ExchRateClient");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SuppClient {
            get {
                return this.SuppClientField;
            }
            set {
                if ((object.ReferenceEquals(this.SuppClientField, value) != true)) {
                    this.SuppClientField = value;
                    this.RaisePropertyChanged("SuppClient");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
