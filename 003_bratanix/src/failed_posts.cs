using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class FailedPosts {
	
	private FailedPost[] failedPostField;
	
	[System.Xml.Serialization.XmlElementAttribute("FailedPost")]
	public FailedPost[] FailedPost {
		get {
			return this.failedPostField;
		}
		set {
			this.failedPostField = value;
		}
	}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class FailedPost {
	
	private int orderIDField;
	
	private int ordLineField;
	
	private int prTypeField;
	
	private int prIDField;
	
	public int OrderID {
		get {
			return this.orderIDField;
		}
		set {
			this.orderIDField = value;
		}
	}
	
	public int OrdLine {
		get {
			return this.ordLineField;
		}
		set {
			this.ordLineField = value;
		}
	}
	
	public int PrType {
		get {
			return this.prTypeField;
		}
		set {
			this.prTypeField = value;
		}
	}
	
	public int PrID {
		get {
			return this.prIDField;
		}
		set {
			this.prIDField = value;
		}
	}
}
