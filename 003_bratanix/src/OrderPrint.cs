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
