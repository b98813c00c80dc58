/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class flex {
  
  private part reportheaderField;
  
  private part headerField;
  
  private flexLine lineField;
  
  private part footerField;
  
  private part reportfooterField;
  
  private int pagelinesField;
  
  public flex() {
    this.pagelinesField = 66;
  }
  
  /// <remarks/>
  public part reportheader {
    get {
      return this.reportheaderField;
    }
    set {
      this.reportheaderField = value;
    }
  }
  
  /// <remarks/>
  public part header {
    get {
      return this.headerField;
    }
    set {
      this.headerField = value;
    }
  }
  
  /// <remarks/>
  public flexLine line {
    get {
      return this.lineField;
    }
    set {
      this.lineField = value;
    }
  }
  
  /// <remarks/>
  public part footer {
    get {
      return this.footerField;
    }
    set {
      this.footerField = value;
    }
  }
  
  /// <remarks/>
  public part reportfooter {
    get {
      return this.reportfooterField;
    }
    set {
      this.reportfooterField = value;
    }
  }
  
  /// <remarks/>
  public int pagelines {
    get {
      return this.pagelinesField;
    }
    set {
      this.pagelinesField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(flexLine))]
public class part {
  
  private partFixedlines[] fixedlinesField;
  
  private spec[] specField;
  
  /// <remarks/>
  [System.Xml.Serialization.XmlElementAttribute("fixedlines")]
  public partFixedlines[] fixedlines {
    get {
      return this.fixedlinesField;
    }
    set {
      this.fixedlinesField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlElementAttribute("spec")]
  public spec[] spec {
    get {
      return this.specField;
    }
    set {
      this.specField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class flexLine : part {
  
  private byte maxField;
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  public byte max {
    get {
      return this.maxField;
    }
    set {
      this.maxField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class partFixedlines {
  
  private int caseField;
  
  private string ValueField;
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  public int @case {
    get {
      return this.caseField;
    }
    set {
      this.caseField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlTextAttribute()]
  public string Value {
    get {
      return this.ValueField;
    }
    set {
      this.ValueField = value;
    }
  }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class spec {
  
  private string fieldField;
  
  private byte idxField;
  
  private bool numField;
  
  private bool litField;
  
  private int rowField;
  
  private int colField;
  
  private int widthField;
  
  private int offsetField;
  
  private int decField;
  
  private int accIdxField;
  
  private int maskField;
  
  private int caseField;
  
  public spec() {
    this.idxField = ((byte)(1));
    this.numField = false;
    this.litField = false;
    this.rowField = 1;
    this.colField = 1;
    this.widthField = 0;
    this.offsetField = 0;
    this.decField = 0;
    this.accIdxField = 0;
    this.maskField = 1;
    this.caseField = 0;
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  public string field {
    get {
      return this.fieldField;
    }
    set {
      this.fieldField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(typeof(byte), "1")]
  public byte idx {
    get {
      return this.idxField;
    }
    set {
      this.idxField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(false)]
  public bool num {
    get {
      return this.numField;
    }
    set {
      this.numField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(false)]
  public bool lit {
    get {
      return this.litField;
    }
    set {
      this.litField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(1)]
  public int row {
    get {
      return this.rowField;
    }
    set {
      this.rowField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(1)]
  public int col {
    get {
      return this.colField;
    }
    set {
      this.colField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(0)]
  public int width {
    get {
      return this.widthField;
    }
    set {
      this.widthField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(0)]
  public int offset {
    get {
      return this.offsetField;
    }
    set {
      this.offsetField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(0)]
  public int dec {
    get {
      return this.decField;
    }
    set {
      this.decField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(0)]
  public int accIdx {
    get {
      return this.accIdxField;
    }
    set {
      this.accIdxField = value;
    }
  }
  
  /// <remarks/>
  [System.Xml.Serialization.XmlAttributeAttribute()]
  [System.ComponentModel.DefaultValueAttribute(1)]
  public int mask {
    get {
      return this.maskField;
    }
    set {
      this.maskField = value;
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
  
  /// <summary>
  /// The list box of FlexUtil shows a spec by its field name.
  /// </summary>
  public override string ToString() {
    return this.fieldField;
  }
}
