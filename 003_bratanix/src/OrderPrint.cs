/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class OrderPrint {
  
  private FlexInstructions flexInstructionsField;
  
  private ReportHeaderData reportheaderField;
  
  private HeaderData headerField;
  
  private LineData[] lineField;
  
  private FooterData footerField;
  
  private ReportFooterData reportfooterField;
  
  /// <remarks/>
  public FlexInstructions FlexInstructions {
    get {
      return this.flexInstructionsField;
    }
    set {
      this.flexInstructionsField = value;
    }
  }
  
  /// <remarks/>
  public ReportHeaderData reportheader {
    get {
      return this.reportheaderField;
    }
    set {
      this.reportheaderField = value;
    }
  }
  
  /// <remarks/>
  public HeaderData header {
    get {
      return this.headerField;
    }
    set {
      this.headerField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlElementAttribute("line")]
  public LineData[] line {
    get {
      return this.lineField;
    }
    set {
      this.lineField = value;
    }
  }
  
  /// <remarks/>
  public FooterData footer {
    get {
      return this.footerField;
    }
    set {
      this.footerField = value;
    }
  }
  
  /// <remarks/>
  public ReportFooterData reportfooter {
    get {
      return this.reportfooterField;
    }
    set {
      this.reportfooterField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class FlexInstructions {
  
  private FlexInstructionsFIReportHeader fIReportHeaderField;
  
  private FlexInstructionsFIHeader fIHeaderField;
  
  private FlexInstructionsFILine fILineField;
  
  private FlexInstructionsFIFooter fIFooterField;
  
  private FlexInstructionsFIReportFooter fIReportFooterField;
  
  /// <remarks/>
  public FlexInstructionsFIReportHeader FIReportHeader {
    get {
      return this.fIReportHeaderField;
    }
    set {
      this.fIReportHeaderField = value;
    }
  }
  
  /// <remarks/>
  public FlexInstructionsFIHeader FIHeader {
    get {
      return this.fIHeaderField;
    }
    set {
      this.fIHeaderField = value;
    }
  }
  
  /// <remarks/>
  public FlexInstructionsFILine FILine {
    get {
      return this.fILineField;
    }
    set {
      this.fILineField = value;
    }
  }
  
  /// <remarks/>
  public FlexInstructionsFIFooter FIFooter {
    get {
      return this.fIFooterField;
    }
    set {
      this.fIFooterField = value;
    }
  }
  
  /// <remarks/>
  public FlexInstructionsFIReportFooter FIReportFooter {
    get {
      return this.fIReportFooterField;
    }
    set {
      this.fIReportFooterField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class FlexInstructionsFIReportHeader {
  
  private int caseField;
  
  public FlexInstructionsFIReportHeader() {
    this.caseField = 0;
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(0)]
  public int @case {
    get {
      return this.caseField;
    }
    set {
      this.caseField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class ReportFooterData {
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class FlexInstructionsFIHeader {
  
  private int caseField;
  
  public FlexInstructionsFIHeader() {
    this.caseField = 0;
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(0)]
  public int @case {
    get {
      return this.caseField;
    }
    set {
      this.caseField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class FlexInstructionsFILine {
  
  private string keyFieldField;
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  public string keyField {
    get {
      return this.keyFieldField;
    }
    set {
      this.keyFieldField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class FlexInstructionsFIFooter {
  
  private int caseField;
  
  public FlexInstructionsFIFooter() {
    this.caseField = 0;
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(0)]
  public int @case {
    get {
      return this.caseField;
    }
    set {
      this.caseField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class FlexInstructionsFIReportFooter {
  
  private int caseField;
  
  public FlexInstructionsFIReportFooter() {
    this.caseField = 0;
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(0)]
  public int @case {
    get {
      return this.caseField;
    }
    set {
      this.caseField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class ReportHeaderData {
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class HeaderData {
  
  private int orderidField;
  
  private string padded_orderidField;
  
  private string tableField;
  
  private string orderdateField;
  
  private string ordertimeField;
  
  private string refNoField;
  
  private int prtypeField;
  
  private int pridField;
  
  private int reselidField;
  
  private bool reselidFieldSpecified;
  
  private string resellerField;
  
  private int flexnoField;
  
  private string prcommandField;
  
  private string prparamField;
  
  private string commentField;
  
  private string issuedesField;
  
  private string invoicenoField;
  
  private string cancel_descField;
  
  private string cancel_refnoField;
  
  private string paymentField;
  
  private string dlvreasonField;
  
  private string departureField;
  
  private customerType customerField;
  
  private customerType deliveryCustField;
  
  private addressType deliveryField;
  
  /// <remarks/>
  public int orderid {
    get {
      return this.orderidField;
    }
    set {
      this.orderidField = value;
    }
  }
  
  /// <remarks/>
  public string padded_orderid {
    get {
      return this.padded_orderidField;
    }
    set {
      this.padded_orderidField = value;
    }
  }
  
  /// <remarks/>
  public string table {
    get {
      return this.tableField;
    }
    set {
      this.tableField = value;
    }
  }
  
  /// <remarks/>
  public string orderdate {
    get {
      return this.orderdateField;
    }
    set {
      this.orderdateField = value;
    }
  }
  
  /// <remarks/>
  public string ordertime {
    get {
      return this.ordertimeField;
    }
    set {
      this.ordertimeField = value;
    }
  }
  
  /// <remarks/>
  public string RefNo {
    get {
      return this.refNoField;
    }
    set {
      this.refNoField = value;
    }
  }
  
  /// <remarks/>
  public int prtype {
    get {
      return this.prtypeField;
    }
    set {
      this.prtypeField = value;
    }
  }
  
  /// <remarks/>
  public int prid {
    get {
      return this.pridField;
    }
    set {
      this.pridField = value;
    }
  }
  
  /// <remarks/>
  public int reselid {
    get {
      return this.reselidField;
    }
    set {
      this.reselidField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool reselidSpecified {
    get {
      return this.reselidFieldSpecified;
    }
    set {
      this.reselidFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public string reseller {
    get {
      return this.resellerField;
    }
    set {
      this.resellerField = value;
    }
  }
  
  /// <remarks/>
  public int flexno {
    get {
      return this.flexnoField;
    }
    set {
      this.flexnoField = value;
    }
  }
  
  /// <remarks/>
  public string prcommand {
    get {
      return this.prcommandField;
    }
    set {
      this.prcommandField = value;
    }
  }
  
  /// <remarks/>
  public string prparam {
    get {
      return this.prparamField;
    }
    set {
      this.prparamField = value;
    }
  }
  
  /// <remarks/>
  public string comment {
    get {
      return this.commentField;
    }
    set {
      this.commentField = value;
    }
  }
  
  /// <remarks/>
  public string issuedes {
    get {
      return this.issuedesField;
    }
    set {
      this.issuedesField = value;
    }
  }
  
  /// <remarks/>
  public string invoiceno {
    get {
      return this.invoicenoField;
    }
    set {
      this.invoicenoField = value;
    }
  }
  
  /// <remarks/>
  public string cancel_desc {
    get {
      return this.cancel_descField;
    }
    set {
      this.cancel_descField = value;
    }
  }
  
  /// <remarks/>
  public string cancel_refno {
    get {
      return this.cancel_refnoField;
    }
    set {
      this.cancel_refnoField = value;
    }
  }
  
  /// <remarks/>
  public string payment {
    get {
      return this.paymentField;
    }
    set {
      this.paymentField = value;
    }
  }
  
  /// <remarks/>
  public string dlvreason {
    get {
      return this.dlvreasonField;
    }
    set {
      this.dlvreasonField = value;
    }
  }
  
  /// <remarks/>
  public string departure {
    get {
      return this.departureField;
    }
    set {
      this.departureField = value;
    }
  }
  
  /// <remarks/>
  public customerType customer {
    get {
      return this.customerField;
    }
    set {
      this.customerField = value;
    }
  }
  
  /// <remarks/>
  public customerType deliveryCust {
    get {
      return this.deliveryCustField;
    }
    set {
      this.deliveryCustField = value;
    }
  }
  
  /// <remarks/>
  public addressType delivery {
    get {
      return this.deliveryField;
    }
    set {
      this.deliveryField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class customerType {
  
  private string custCodeField;
  
  private string custNameField;
  
  private string custJobField;
  
  private string custVATField;
  
  private string custDOYField;
  
  private addressType custAddressField;
  
  /// <remarks/>
  public string custCode {
    get {
      return this.custCodeField;
    }
    set {
      this.custCodeField = value;
    }
  }
  
  /// <remarks/>
  public string custName {
    get {
      return this.custNameField;
    }
    set {
      this.custNameField = value;
    }
  }
  
  /// <remarks/>
  public string custJob {
    get {
      return this.custJobField;
    }
    set {
      this.custJobField = value;
    }
  }
  
  /// <remarks/>
  public string custVAT {
    get {
      return this.custVATField;
    }
    set {
      this.custVATField = value;
    }
  }
  
  /// <remarks/>
  public string custDOY {
    get {
      return this.custDOYField;
    }
    set {
      this.custDOYField = value;
    }
  }
  
  /// <remarks/>
  public addressType custAddress {
    get {
      return this.custAddressField;
    }
    set {
      this.custAddressField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class addressType {
  
  private string branchnameField;
  
  private string[] addressField;
  
  private string cityField;
  
  private string stateField;
  
  private string zipField;
  
  private string countryField;
  
  private string[] phoneField;
  
  private string faxField;
  
  private string floorField;
  
  private string bellField;
  
  /// <remarks/>
  public string branchname {
    get {
      return this.branchnameField;
    }
    set {
      this.branchnameField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlElementAttribute("address")]
  public string[] address {
    get {
      return this.addressField;
    }
    set {
      this.addressField = value;
    }
  }
  
  /// <remarks/>
  public string city {
    get {
      return this.cityField;
    }
    set {
      this.cityField = value;
    }
  }
  
  /// <remarks/>
  public string state {
    get {
      return this.stateField;
    }
    set {
      this.stateField = value;
    }
  }
  
  /// <remarks/>
  public string zip {
    get {
      return this.zipField;
    }
    set {
      this.zipField = value;
    }
  }
  
  /// <remarks/>
  public string country {
    get {
      return this.countryField;
    }
    set {
      this.countryField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlElementAttribute("phone")]
  public string[] phone {
    get {
      return this.phoneField;
    }
    set {
      this.phoneField = value;
    }
  }
  
  /// <remarks/>
  public string fax {
    get {
      return this.faxField;
    }
    set {
      this.faxField = value;
    }
  }
  
  /// <remarks/>
  public string floor {
    get {
      return this.floorField;
    }
    set {
      this.floorField = value;
    }
  }
  
  /// <remarks/>
  public string bell {
    get {
      return this.bellField;
    }
    set {
      this.bellField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class LineData {
  
  private int lineNoField;
  
  private bool lineNoFieldSpecified;
  
  private int orderLineNoField;
  
  private bool orderLineNoFieldSpecified;
  
  private int orderLineField;
  
  private bool orderLineFieldSpecified;
  
  private int subIDField;
  
  private bool subIDFieldSpecified;
  
  private string codeField;
  
  private string subCodeField;
  
  private string descField;
  
  private string unitField;
  
  private string commentsField;
  
  private decimal quantityField;
  
  private bool quantityFieldSpecified;
  
  private decimal priceField;
  
  private bool priceFieldSpecified;
  
  private decimal gTPriceField;
  
  private bool gTPriceFieldSpecified;
  
  private decimal fullPriceField;
  
  private bool fullPriceFieldSpecified;
  
  private decimal fullPriceNetField;
  
  private bool fullPriceNetFieldSpecified;
  
  private decimal fullPriceNegField;
  
  private bool fullPriceNegFieldSpecified;
  
  private decimal discountPercField;
  
  private bool discountPercFieldSpecified;
  
  private decimal valueBeforeDiscountField;
  
  private bool valueBeforeDiscountFieldSpecified;
  
  private decimal valueAfterDiscountField;
  
  private bool valueAfterDiscountFieldSpecified;
  
  private decimal discountField;
  
  private bool discountFieldSpecified;
  
  private decimal valueBeforeDiscountNegField;
  
  private bool valueBeforeDiscountNegFieldSpecified;
  
  private decimal valueAfterDiscountNegField;
  
  private bool valueAfterDiscountNegFieldSpecified;
  
  private decimal discountNegField;
  
  private bool discountNegFieldSpecified;
  
  private decimal valueNetField;
  
  private bool valueNetFieldSpecified;
  
  private decimal vatPerField;
  
  private bool vatPerFieldSpecified;
  
  private int vatCtgTamField;
  
  private bool vatCtgTamFieldSpecified;
  
  private decimal iNetValueField;
  
  private bool iNetValueFieldSpecified;
  
  private decimal iVATValueField;
  
  private bool iVATValueFieldSpecified;
  
  private int caseField;
  
  public LineData() {
    this.caseField = 0;
  }
  
  /// <remarks/>
  public int LineNo {
    get {
      return this.lineNoField;
    }
    set {
      this.lineNoField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool LineNoSpecified {
    get {
      return this.lineNoFieldSpecified;
    }
    set {
      this.lineNoFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public int OrderLineNo {
    get {
      return this.orderLineNoField;
    }
    set {
      this.orderLineNoField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool OrderLineNoSpecified {
    get {
      return this.orderLineNoFieldSpecified;
    }
    set {
      this.orderLineNoFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public int OrderLine {
    get {
      return this.orderLineField;
    }
    set {
      this.orderLineField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool OrderLineSpecified {
    get {
      return this.orderLineFieldSpecified;
    }
    set {
      this.orderLineFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public int SubID {
    get {
      return this.subIDField;
    }
    set {
      this.subIDField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool SubIDSpecified {
    get {
      return this.subIDFieldSpecified;
    }
    set {
      this.subIDFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public string Code {
    get {
      return this.codeField;
    }
    set {
      this.codeField = value;
    }
  }
  
  /// <remarks/>
  public string SubCode {
    get {
      return this.subCodeField;
    }
    set {
      this.subCodeField = value;
    }
  }
  
  /// <remarks/>
  public string Desc {
    get {
      return this.descField;
    }
    set {
      this.descField = value;
    }
  }
  
  /// <remarks/>
  public string Unit {
    get {
      return this.unitField;
    }
    set {
      this.unitField = value;
    }
  }
  
  /// <remarks/>
  public string Comments {
    get {
      return this.commentsField;
    }
    set {
      this.commentsField = value;
    }
  }
  
  /// <remarks/>
  public decimal Quantity {
    get {
      return this.quantityField;
    }
    set {
      this.quantityField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool QuantitySpecified {
    get {
      return this.quantityFieldSpecified;
    }
    set {
      this.quantityFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal Price {
    get {
      return this.priceField;
    }
    set {
      this.priceField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool PriceSpecified {
    get {
      return this.priceFieldSpecified;
    }
    set {
      this.priceFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal GTPrice {
    get {
      return this.gTPriceField;
    }
    set {
      this.gTPriceField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool GTPriceSpecified {
    get {
      return this.gTPriceFieldSpecified;
    }
    set {
      this.gTPriceFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal FullPrice {
    get {
      return this.fullPriceField;
    }
    set {
      this.fullPriceField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool FullPriceSpecified {
    get {
      return this.fullPriceFieldSpecified;
    }
    set {
      this.fullPriceFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal FullPriceNet {
    get {
      return this.fullPriceNetField;
    }
    set {
      this.fullPriceNetField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool FullPriceNetSpecified {
    get {
      return this.fullPriceNetFieldSpecified;
    }
    set {
      this.fullPriceNetFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal FullPriceNeg {
    get {
      return this.fullPriceNegField;
    }
    set {
      this.fullPriceNegField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool FullPriceNegSpecified {
    get {
      return this.fullPriceNegFieldSpecified;
    }
    set {
      this.fullPriceNegFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal DiscountPerc {
    get {
      return this.discountPercField;
    }
    set {
      this.discountPercField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool DiscountPercSpecified {
    get {
      return this.discountPercFieldSpecified;
    }
    set {
      this.discountPercFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal ValueBeforeDiscount {
    get {
      return this.valueBeforeDiscountField;
    }
    set {
      this.valueBeforeDiscountField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool ValueBeforeDiscountSpecified {
    get {
      return this.valueBeforeDiscountFieldSpecified;
    }
    set {
      this.valueBeforeDiscountFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal ValueAfterDiscount {
    get {
      return this.valueAfterDiscountField;
    }
    set {
      this.valueAfterDiscountField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool ValueAfterDiscountSpecified {
    get {
      return this.valueAfterDiscountFieldSpecified;
    }
    set {
      this.valueAfterDiscountFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal Discount {
    get {
      return this.discountField;
    }
    set {
      this.discountField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool DiscountSpecified {
    get {
      return this.discountFieldSpecified;
    }
    set {
      this.discountFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal ValueBeforeDiscountNeg {
    get {
      return this.valueBeforeDiscountNegField;
    }
    set {
      this.valueBeforeDiscountNegField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool ValueBeforeDiscountNegSpecified {
    get {
      return this.valueBeforeDiscountNegFieldSpecified;
    }
    set {
      this.valueBeforeDiscountNegFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal ValueAfterDiscountNeg {
    get {
      return this.valueAfterDiscountNegField;
    }
    set {
      this.valueAfterDiscountNegField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool ValueAfterDiscountNegSpecified {
    get {
      return this.valueAfterDiscountNegFieldSpecified;
    }
    set {
      this.valueAfterDiscountNegFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal DiscountNeg {
    get {
      return this.discountNegField;
    }
    set {
      this.discountNegField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool DiscountNegSpecified {
    get {
      return this.discountNegFieldSpecified;
    }
    set {
      this.discountNegFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal ValueNet {
    get {
      return this.valueNetField;
    }
    set {
      this.valueNetField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool ValueNetSpecified {
    get {
      return this.valueNetFieldSpecified;
    }
    set {
      this.valueNetFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal VatPer {
    get {
      return this.vatPerField;
    }
    set {
      this.vatPerField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool VatPerSpecified {
    get {
      return this.vatPerFieldSpecified;
    }
    set {
      this.vatPerFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public int VatCtgTam {
    get {
      return this.vatCtgTamField;
    }
    set {
      this.vatCtgTamField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool VatCtgTamSpecified {
    get {
      return this.vatCtgTamFieldSpecified;
    }
    set {
      this.vatCtgTamFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal INetValue {
    get {
      return this.iNetValueField;
    }
    set {
      this.iNetValueField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool INetValueSpecified {
    get {
      return this.iNetValueFieldSpecified;
    }
    set {
      this.iNetValueFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  public decimal IVATValue {
    get {
      return this.iVATValueField;
    }
    set {
      this.iVATValueField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlIgnoreAttribute()]
  public bool IVATValueSpecified {
    get {
      return this.iVATValueFieldSpecified;
    }
    set {
      this.iVATValueFieldSpecified = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(0)]
  public int @case {
    get {
      return this.caseField;
    }
    set {
      this.caseField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class FooterData {
  
  private Totals totalsField;
  
  private VATAnalysisType[] vATAnalysisField;
  
  private string signatureField;
  
  /// <remarks/>
  public Totals Totals {
    get {
      return this.totalsField;
    }
    set {
      this.totalsField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlElementAttribute("VATAnalysis")]
  public VATAnalysisType[] VATAnalysis {
    get {
      return this.vATAnalysisField;
    }
    set {
      this.vATAnalysisField = value;
    }
  }
  
  /// <remarks/>
  public string signature {
    get {
      return this.signatureField;
    }
    set {
      this.signatureField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Totals {
  
  private decimal netBDTotalField;
  
  private decimal discTotalField;
  
  private decimal netTotalField;
  
  private decimal vatTotalField;
  
  private decimal grandTotalField;
  
  /// <remarks/>
  public decimal NetBDTotal {
    get {
      return this.netBDTotalField;
    }
    set {
      this.netBDTotalField = value;
    }
  }
  
  /// <remarks/>
  public decimal DiscTotal {
    get {
      return this.discTotalField;
    }
    set {
      this.discTotalField = value;
    }
  }
  
  /// <remarks/>
  public decimal NetTotal {
    get {
      return this.netTotalField;
    }
    set {
      this.netTotalField = value;
    }
  }
  
  /// <remarks/>
  public decimal VatTotal {
    get {
      return this.vatTotalField;
    }
    set {
      this.vatTotalField = value;
    }
  }
  
  /// <remarks/>
  public decimal GrandTotal {
    get {
      return this.grandTotalField;
    }
    set {
      this.grandTotalField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class VATAnalysisType {
  
  private string numField;
  
  private decimal vATPercField;
  
  private decimal valueField;
  
  private decimal vATAbsField;
  
  private decimal totalField;
  
  private decimal value2Field;
  
  private decimal vATAbs2Field;
  
  private decimal total2Field;
  
  /// <remarks/>
  public string Num {
    get {
      return this.numField;
    }
    set {
      this.numField = value;
    }
  }
  
  /// <remarks/>
  public decimal VATPerc {
    get {
      return this.vATPercField;
    }
    set {
      this.vATPercField = value;
    }
  }
  
  /// <remarks/>
  public decimal Value {
    get {
      return this.valueField;
    }
    set {
      this.valueField = value;
    }
  }
  
  /// <remarks/>
  public decimal VATAbs {
    get {
      return this.vATAbsField;
    }
    set {
      this.vATAbsField = value;
    }
  }
  
  /// <remarks/>
  public decimal Total {
    get {
      return this.totalField;
    }
    set {
      this.totalField = value;
    }
  }
  
  /// <remarks/>
  public decimal Value2 {
    get {
      return this.value2Field;
    }
    set {
      this.value2Field = value;
    }
  }
  
  /// <remarks/>
  public decimal VATAbs2 {
    get {
      return this.vATAbs2Field;
    }
    set {
      this.vATAbs2Field = value;
    }
  }
  
  /// <remarks/>
  public decimal Total2 {
    get {
      return this.total2Field;
    }
    set {
      this.total2Field = value;
    }
  }
}
