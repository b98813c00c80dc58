/*
 * Converts Greek text into a string of XML PRON elements that carry phonetic symbols. TextToXML
 * splits the input into tokens and spells out numbers in Greek words with iNumberToString. It
 * passes Greek words through WordToXml, which lowercases and strips accents using mk1/mk2 and then
 * matches letter groups against t1. The only shared state is the static tables, which the code
 * only reads.
 */
using System;
using System.Runtime.InteropServices; 
using System.Text;

namespace com.bratanix
{
	public class cTEXTPRO
	{




		/// <summary>
		/// A token takes its path from its first character alone. For example, "12 ok" gives the
		/// PRON for words[31], a pause, then "ok" and a pause.
		/// </summary>
		public static string TextToXML(string src)
		{
            System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
            char c1;
            // Separators are dropped, so punctuation never reaches the output. Runs of separators
            // yield empty tokens, which the length check skips.
            string[] s1= src.Split(new char[] {' ', '.',',',';','?','!'});
			

			foreach (string temps in s1)
			{
				if (temps.Length!=0) {
			  		c1=temps[0];
					
			  		// Only the first character decides the path; any other token is appended
			  		// as XML text.
			  		if (char.IsNumber(c1)) sb1.Append(WordToXml(iNumberToString(temps,true)));
			  		else if (mk1.IndexOf(c1) >=0 || mk2.IndexOf(c1) >=0) 
					{
			  			// Any non-Greek characters inside such a token are silently dropped by
			  			// WordToXml.
			  			sb1.Append(WordToXml(temps));
			  		}
                    else sb1.Append(System.Security.SecurityElement.Escape(temps));

                    // A pause element follows every non-empty token, escaped text included.
                    sb1.Append("<PRON SYM=\"_\"/>");
				}
			}

            return sb1.ToString();
		}



        /// <summary>
        /// Writes a space before each word, so j must be in 0..69 (70 is null) and every spelled
        /// number starts with a space.
        /// </summary>
        public static void t_read(ref System.Text.StringBuilder sb1, int j)
		{
          sb1.Append(" ");
          sb1.Append(words[j]);   
        }



        /// <summary>
        /// Reads the number as millions, thousands and units triads. For example, 1250 with euro
        /// true pads to "000001250", skips the zero millions, reads the single thousand as
        /// words[69], then 250 as words[61] and words[42].
        /// </summary>
        public static string iNumberToString(string src, bool euro)
		{
             int i = 0, lm, i2, i3;
             string s1,buf;

             System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
			
			// A token that fails to parse, such as "12a" or one beyond Int32, leaves i at 0 and
			// reads as zero.
			try {
				i=System.Convert.ToInt32(src);
			}
			catch {};
      
			if (i<0)
			  return("αρνητικός αριθμός");
			if (i>999999999)
			  return("πολύ μεγάλο νούμερο");

            // Nine digits with leading zeros keep the triads at offsets 0, 3 and 6.
            s1=String.Format("{0:d09}",i); 
			if (i==0) t_read(ref sb1 , 0);
			else
			{
				buf=s1.Substring(0,3);
				lm=System.Convert.ToInt32(buf);
			    if (lm>0)
                { // First Triad
					// The millions triad takes neuter forms: hundreds at 59+i (61..68), teens at
					// 29+d, tens at 37+t and units at 19+d. Exactly one hundred is words[60],
					// while one hundred with a remainder is words[47].
					i=lm/100;
					if (i==1)
					{
						if ((lm%100)!=0) t_read(ref sb1, 47);
						else t_read(ref sb1, 60);
					}
					else if (i>1)
						t_read(ref sb1, 59+i);
					i=lm%100;
					if (i>=10 && i<=19)
						t_read(ref sb1, 29+(lm%10));
					else
					{
						if ((i2=i/10)!=0)
							t_read(ref sb1, 37+i2);
						if ((i3=lm%10)!=0)
							t_read(ref sb1, 19+i3);
					}	
					
					// A count of one takes words[58]; any other count takes words[59].
					if (lm==1)
						t_read(ref sb1, 58);
					else 
					 	t_read(ref sb1, 59);
                } // First Triad
				
				buf=s1.Substring(3,3);
				lm=System.Convert.ToInt32(buf);
               // A count above one uses the feminine forms (46+i, 10+d, d) and then words[57].
               // Exactly one reads only words[69] with euro or words[56] without. Zero reads
               // nothing.
               if (lm>1)
                { // Second Triad
					i=lm/100;
					if (i==1 )
					{
						if ((lm%100)!=0)
							t_read(ref sb1, 47);
						else t_read(ref sb1, 60);
					}
					else if (i>1)
						t_read(ref sb1, 46+i);
					i=lm%100;
					if (i>=10 && i<=19)
						t_read(ref sb1, 10+(lm%10));
					else
					{
						if ((i2=i/10)!=0)
							t_read(ref sb1, 37+i2);
						if ((i3=lm%10)!=0)
							t_read(ref sb1, i3);
					}	
					
					t_read(ref sb1, 57);
                } // Second Triad
				else 
					if (lm==1)
                      if (!euro) t_read(ref sb1 , 56);
					  else t_read(ref sb1, 69);
				
                buf=s1.Substring(6,3);
				lm=System.Convert.ToInt32(buf);
               if (lm!=0)
                { // Third Triad
					// This triad uses the feminine forms without euro and the neuter forms with
					// it. The tens forms (37+t) are the same either way.
					i=lm/100;
					if (i==1)
					{
						if ((lm%100)!=0)
							t_read(ref sb1, 47);
						else t_read(ref sb1, 60);
					}
					else if (i>1)
					{
						if (!euro)
							   t_read(ref sb1, 46+i);
					    else t_read(ref sb1, 59+i);

					}
					i=lm%100;
					if (!euro)
					{
						if (i>=10 && i<=19)
							t_read(ref sb1, 10+(lm%10));
						else
						{
							if ((i2=i/10)!=0)
								t_read(ref sb1, 37+i2);
							if ((i3=lm%10)!=0)
								t_read(ref sb1, i3);
						}	
					}
					else
					{
						if (i>=10 && i<=19)
							t_read(ref sb1, 29+(lm%10));
						else
						{
							if ((i2=i/10)!=0)
								t_read(ref sb1, 37+i2);
							if ((i3=lm%10)!=0)
								t_read(ref sb1, 19+i3);
						}	
					
					}
                } // Third Triad
            }
            return(sb1.ToString());
	}
		

		/// <summary>
		/// sin is the lowercase letter group to match, and sout is the phonetic symbols written for
		/// it.
		/// </summary>
		private struct cDATA
		{
             public cDATA(string a, string b) {sin=a; sout=b; }
            public string sin;
            public string sout;
		}

		/// <summary>
		/// The first rule that matches wins, so groups such as "ιου", "αυ" and "γκ" must precede
		/// their first letters. The null sentinel must stay last.
		/// </summary>
		static cDATA[] t1={ new cDATA("ιου"  ,"iy uh"),
		    new cDATA("αι"  ,"eh"),new cDATA("αυ"  ,"ah f"),new cDATA("ει"  ,"iy"),
		    new cDATA("οι"  ,"iy"),new cDATA("ου"  ,"uh"),new cDATA("ιε"  ,"iy eh"),
		    new cDATA("γκ"  ,"g"),
		    new cDATA("ια"  ,"iy ae"),new cDATA("υο"  ,"iy ao"),new cDATA("α" ,"aa"),
		    new cDATA("β" ,"v"),new cDATA("γ"  ,"y"),new cDATA("δ"  ,"dh"),
            new cDATA("ε"  ,"eh"),new cDATA("ζ"  ,"z"),new cDATA("η"  ,"iy"),
            new cDATA("θ"  ,"th"),new cDATA("ι"  ,"ih"),new cDATA("κ"  ,"k k"),
            new cDATA("λ"  ,"l"),new cDATA("μ"  ,"m"),new cDATA("ν"  ,"n"),
            new cDATA("ξ"  ,"k s"),new cDATA("ο"  ,"ao"),new cDATA("π"  ,"p"),
            new cDATA("ρ"  ,"r"),new cDATA("σ"  ,"s"),new cDATA("τ"  ,"t"),
            new cDATA("υ"  ,"ih"),new cDATA("φ"  ,"f"),new cDATA("χ"  ,"h"),
            new cDATA("ψ"  ,"p s"),new cDATA("ω"  ,"ow"),new cDATA("ς"  ,"s"),
            new cDATA(" "  ,"_"),new cDATA(null, null)
        };

		/// <summary>
		/// Indices: 0 zero, 1..19 feminine units and teens, 20..38 neuter ones, 39..46 tens, 47 and
		/// 60 hundred, 48..55 and 61..68 hundreds, 56, 57 and 69 thousand forms, 58 and 59 million
		/// forms.
		/// </summary>
		static string[] words={"ΜΗΔΕΝ","ΜΙΑ","ΔΥΟ","ΤΡΕΙΣ","ΤΕΣΕΡΕΙΣ",
		                       "ΠΕΝΤΕ","ΕΞΙ","ΕΠΤΑ","ΟΚΤΩ","ΕΝΝΕΑ","ΔΕΚΑ",
		                       "ΕΝΔΕΚΑ","ΔΩΔΕΚΑ","ΔΕΚΑΤΡΕΙΣ","ΔΕΚΑΤΕΣΣΕΡΕΙΣ",
		                       "ΔΕΚΑΠΕΝΤΕ","ΔΕΚΑΕΞΙ","ΔΕΚΑΕΠΤΑ","ΔΕΚΑΟΚΤΩ",
		                       "ΔΕΚΑΕΝΝΕΑ","ΕΝΑ","ΔΥΟ","ΤΡΙΑ","ΤΕΣΕΡΑ","ΠΕΝΤΕ",
		                       "ΕΞΙ","ΕΠΤΑ","ΟΚΤΩ","ΕΝΝΕΑ","ΔΕΚΑ","ΕΝΔΕΚΑ",
		                       "ΔΩΔΕΚΑ","ΔΕΚΑΤΡΙΑ","ΔΕΚΑΤΕΣΣΕΡΑ","ΔΕΚΑΠΕΝΤΕ",
		                       "ΔΕΚΑΕΞΙ","ΔΕΚΑΕΠΤΑ","ΔΕΚΑΟΚΤΩ","ΔΕΚΑΕΝΝΕΑ",
		                       "ΕΙΚΟΣΙ","ΤΡΙΑΝΤΑ","ΣΑΡΑΝΤΑ","ΠΕΝΗΝΤΑ","ΕΞΗΝΤΑ",
		                       "ΕΒΔΟΜΗΝΤΑ","ΟΓΔΟΝΤΑ","ΕΝΕΝΗΝΤΑ","ΕΚΑΤΟΝ",
		                       "ΔΙΑΚΟΣΙΕΣ","ΤΡΙΑΚΟΣΙΕΣ","ΤΕΤΡΑΚΟΣΙΕΣ",
		                       "ΠΕΝΤΑΚΟΣΙΕΣ","ΕΞΑΚΟΣΙΕΣ","ΕΠΤΑΚΟΣΙΕΣ",
		                       "ΟΚΤΑΚΟΣΙΕΣ","ΕΝΝΙΑΚΟΣΙΕΣ","ΧΙΛΙΕΣ","ΧΙΛΙΑΔΕΣ",
		                       "ΕΚΑΤΟΜΜΥΡΙΟ","ΕΚΑΤΟΜΜΥΡΙΑ","ΕΚΑΤΟ","ΔΙΑΚΟΣΙΑ",
		                       "ΤΡΙΑΚΟΣΙΑ","ΤΕΤΡΑΚΟΣΙΑ","ΠΕΝΤΑΚΟΣΙΑ","ΕΞΑΚΟΣΙΑ",
		                       "ΕΠΤΑΚΟΣΙΑ","ΟΚΤΑΚΟΣΙΑ","ΕΝΝΙΑΚΟΣΙΑ","ΧΙΛΙΑ",
		                       null};




            /// <summary>
            /// Both strings are 33 characters long and are read in parallel: each character of mk1
            /// maps to the one at the same index in mk2.
            /// </summary>
            static string mk1="ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩάέίήύόώϊϋ";

            static string mk2="αβγδεζηθικλμνξοπρστυφχψωαειηυοωιυ";

		
		/// <summary>
		/// For example, "ΑΥΤΟ" becomes "αυτο" and then matches "αυ", "τ" and "ο", which yields
		/// &lt;PRON SYM=" ah f t ao 1"/&gt;.
		/// </summary>
		public static string WordToXml(string src)
		{
			int i1 , l1, l2 , n1;
			char c1;
			string s1;
			System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
            
			l1=src.Length;
			for (i1=0 ; i1<l1 ; i1++)
			{
				c1=src[i1];
				if ((n1 = mk1.IndexOf(c1))>=0) sb1.Append(mk2[n1]);
					else sb1.Append(c1);
			}

			src=sb1.ToString();
			sb1.Length=0;
			sb1.Append("<PRON SYM=\"");

			l1=src.Length;
			for (i1 = 0; i1<l1 ; i1++)
			{
				// A group that runs past the end of src compares a shorter substring and cannot
				// match.
				for (n1=0; (s1=t1[n1].sin)!=null ; n1++)
				{
					if (String.Compare(src, i1, s1, 0, (l2 = s1.Length)) == 0)
					{
						sb1.Append(" ");
						sb1.Append(t1[n1].sout);
						// After a match, the index skips the extra l2-1 characters, and the loop's
						// increment supplies the final step.
						if (l2<=1) break;
						i1+=(l2-1);
						break;
					}
				}

			}

			sb1.Append( " 1\"/>");
            return(sb1.ToString() );
		}
	}
}
