namespace LanvaRen.UEM.RulesEngine.Grammar.V2 {
using System;
using System.IO;
using System.Diagnostics;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;
using Antlr4.Runtime.Dfa;
using Antlr4.Runtime.Sharpen;

using System.CodeDom.Compiler;
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.CLSCompliant(false)]
public class RulesEngineGrammarV2Parser : Parser {
	protected static DFA[] decisionToDFA;
	protected static PredictionContextCache sharedContextCache = new PredictionContextCache();
	public const int
		T__0=1, T__1=2, T__2=3, T__3=4, T__4=5, T__5=6, EQUALS=7, NOT_EQUALS=8, 
		LESS_THAN=9, LESS_THAN_OR_EQUALS=10, GREATER_THAN=11, GREATER_THAN_OR_EQUALS=12, 
		CONTAINS=13, NOT_CONTAINS=14, NOT_LIKE=15, LIKE=16, NOT_IN=17, IN=18, 
		INTERSECTS=19, NOT_INTERSECTS=20, NULL=21, NOT_NULL=22, AND=23, OR=24, 
		ANY=25, ALL=26, TRUE=27, FALSE=28, VERSION=29, DECIMAL=30, INTEGER=31, 
		ID=32, UUID=33, IPADDRESSV4=34, TIMESTAMP=35, STRING=36, UTCOFFSET=37, 
		WS=38;
	public const int
		RULE_parseRules = 0, RULE_expression = 1, RULE_array = 2, RULE_literal = 3, 
		RULE_comparable_literal = 4, RULE_equality_only_literal = 5, RULE_equality_and_pattern_literal = 6, 
		RULE_identifier = 7;
	public static readonly string[] ruleNames = {
		"parseRules", "expression", "array", "literal", "comparable_literal", 
		"equality_only_literal", "equality_and_pattern_literal", "identifier"
	};

	private static readonly string[] _LiteralNames = {
		null, "'('", "')'", "'!'", "'['", "','", "']'", "'=='", "'!='", "'<'", 
		"'<='", "'>'", "'>='"
	};
	private static readonly string[] _SymbolicNames = {
		null, null, null, null, null, null, null, "EQUALS", "NOT_EQUALS", "LESS_THAN", 
		"LESS_THAN_OR_EQUALS", "GREATER_THAN", "GREATER_THAN_OR_EQUALS", "CONTAINS", 
		"NOT_CONTAINS", "NOT_LIKE", "LIKE", "NOT_IN", "IN", "INTERSECTS", "NOT_INTERSECTS", 
		"NULL", "NOT_NULL", "AND", "OR", "ANY", "ALL", "TRUE", "FALSE", "VERSION", 
		"DECIMAL", "INTEGER", "ID", "UUID", "IPADDRESSV4", "TIMESTAMP", "STRING", 
		"UTCOFFSET", "WS"
	};
	public static readonly IVocabulary DefaultVocabulary = new Vocabulary(_LiteralNames, _SymbolicNames);

	[NotNull]
	public override IVocabulary Vocabulary
	{
		get
		{
			return DefaultVocabulary;
		}
	}

	public override string GrammarFileName { get { return "RulesEngineGrammarV2.g4"; } }

	public override string[] RuleNames { get { return ruleNames; } }

	public override int[] SerializedAtn { get { return _serializedATN; } }

	static RulesEngineGrammarV2Parser() {
		decisionToDFA = new DFA[_ATN.NumberOfDecisions];
		for (int i = 0; i < _ATN.NumberOfDecisions; i++) {
			decisionToDFA[i] = new DFA(_ATN.GetDecisionState(i), i);
		}
	}

		public RulesEngineGrammarV2Parser(ITokenStream input) : this(input, Console.Out, Console.Error) { }

		public RulesEngineGrammarV2Parser(ITokenStream input, TextWriter output, TextWriter errorOutput)
		: base(input, output, errorOutput)
	{
		Interpreter = new ParserATNSimulator(this, _ATN, decisionToDFA, sharedContextCache);
	}

	[RuleVersion(0)]
	public ParseRulesContext parseRules() {
		ParseRulesContext _localctx = new ParseRulesContext(Context, State);
		EnterRule(_localctx, 0, RULE_parseRules);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 16;
			expression(0);
			State = 17;
			Match(Eof);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ExpressionContext expression() {
		return expression(0);
	}

	private ExpressionContext expression(int _p) {
		ParserRuleContext _parentctx = Context;
		int _parentState = State;
		ExpressionContext _localctx = new ExpressionContext(Context, _parentState);
		ExpressionContext _prevctx = _localctx;
		int _startState = 2;
		EnterRecursionRule(_localctx, 2, RULE_expression, _p);
		try {
			int _alt;
			EnterOuterAlt(_localctx, 1);
			{
			State = 99;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(TokenStream,0,Context) ) {
			case 1:
				{
				_localctx = new EqualRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;

				State = 20;
				((EqualRuleContext)_localctx).left = identifier();
				State = 21;
				Match(EQUALS);
				State = 22;
				((EqualRuleContext)_localctx).right = literal();
				}
				break;
			case 2:
				{
				_localctx = new NotEqualRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 24;
				((NotEqualRuleContext)_localctx).left = identifier();
				State = 25;
				Match(NOT_EQUALS);
				State = 26;
				((NotEqualRuleContext)_localctx).right = literal();
				}
				break;
			case 3:
				{
				_localctx = new LessThanRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 28;
				((LessThanRuleContext)_localctx).left = identifier();
				State = 29;
				Match(LESS_THAN);
				State = 30;
				((LessThanRuleContext)_localctx).right = comparable_literal();
				}
				break;
			case 4:
				{
				_localctx = new LessThanOrEqualRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 32;
				((LessThanOrEqualRuleContext)_localctx).left = identifier();
				State = 33;
				Match(LESS_THAN_OR_EQUALS);
				State = 34;
				((LessThanOrEqualRuleContext)_localctx).right = comparable_literal();
				}
				break;
			case 5:
				{
				_localctx = new GreaterThanRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 36;
				((GreaterThanRuleContext)_localctx).left = identifier();
				State = 37;
				Match(GREATER_THAN);
				State = 38;
				((GreaterThanRuleContext)_localctx).right = comparable_literal();
				}
				break;
			case 6:
				{
				_localctx = new GreaterThanOrEqualContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 40;
				((GreaterThanOrEqualContext)_localctx).left = identifier();
				State = 41;
				Match(GREATER_THAN_OR_EQUALS);
				State = 42;
				((GreaterThanOrEqualContext)_localctx).right = comparable_literal();
				}
				break;
			case 7:
				{
				_localctx = new AnyRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 44;
				((AnyRuleContext)_localctx).left = identifier();
				State = 45;
				Match(ANY);
				State = 46;
				((AnyRuleContext)_localctx).right = Match(T__0);
				State = 47;
				expression(0);
				State = 48;
				Match(T__1);
				}
				break;
			case 8:
				{
				_localctx = new AllRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 50;
				((AllRuleContext)_localctx).left = identifier();
				State = 51;
				Match(ALL);
				State = 52;
				((AllRuleContext)_localctx).right = Match(T__0);
				State = 53;
				expression(0);
				State = 54;
				Match(T__1);
				}
				break;
			case 9:
				{
				_localctx = new LikeRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 56;
				((LikeRuleContext)_localctx).left = identifier();
				State = 57;
				Match(LIKE);
				State = 58;
				((LikeRuleContext)_localctx).right = equality_and_pattern_literal();
				}
				break;
			case 10:
				{
				_localctx = new NotLikeRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 60;
				((NotLikeRuleContext)_localctx).left = identifier();
				State = 61;
				Match(NOT_LIKE);
				State = 62;
				((NotLikeRuleContext)_localctx).right = equality_and_pattern_literal();
				}
				break;
			case 11:
				{
				_localctx = new IntersectsRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 64;
				((IntersectsRuleContext)_localctx).left = identifier();
				State = 65;
				Match(INTERSECTS);
				State = 66;
				((IntersectsRuleContext)_localctx).right = array();
				}
				break;
			case 12:
				{
				_localctx = new NotIntersectsRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 68;
				((NotIntersectsRuleContext)_localctx).left = identifier();
				State = 69;
				Match(NOT_INTERSECTS);
				State = 70;
				((NotIntersectsRuleContext)_localctx).right = array();
				}
				break;
			case 13:
				{
				_localctx = new InRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 72;
				((InRuleContext)_localctx).left = identifier();
				State = 73;
				Match(IN);
				State = 74;
				((InRuleContext)_localctx).right = array();
				}
				break;
			case 14:
				{
				_localctx = new NotInRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 76;
				((NotInRuleContext)_localctx).left = identifier();
				State = 77;
				Match(NOT_IN);
				State = 78;
				((NotInRuleContext)_localctx).right = array();
				}
				break;
			case 15:
				{
				_localctx = new ContainsRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 80;
				((ContainsRuleContext)_localctx).left = identifier();
				State = 81;
				Match(CONTAINS);
				State = 82;
				((ContainsRuleContext)_localctx).right = array();
				}
				break;
			case 16:
				{
				_localctx = new NotContainsRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 84;
				((NotContainsRuleContext)_localctx).left = identifier();
				State = 85;
				Match(NOT_CONTAINS);
				State = 86;
				((NotContainsRuleContext)_localctx).right = array();
				}
				break;
			case 17:
				{
				_localctx = new NotNullRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 88;
				Match(NOT_NULL);
				State = 89;
				Match(T__0);
				State = 90;
				identifier();
				State = 91;
				Match(T__1);
				}
				break;
			case 18:
				{
				_localctx = new NegationRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 93;
				Match(T__2);
				State = 94;
				((NegationRuleContext)_localctx).right = expression(2);
				}
				break;
			case 19:
				{
				_localctx = new ParenthesisRuleContext(_localctx);
				Context = _localctx;
				_prevctx = _localctx;
				State = 95;
				Match(T__0);
				State = 96;
				expression(0);
				State = 97;
				Match(T__1);
				}
				break;
			}
			Context.Stop = TokenStream.LT(-1);
			State = 109;
			ErrorHandler.Sync(this);
			_alt = Interpreter.AdaptivePredict(TokenStream,2,Context);
			while ( _alt!=2 && _alt!=global::Antlr4.Runtime.Atn.ATN.INVALID_ALT_NUMBER ) {
				if ( _alt==1 ) {
					if ( ParseListeners!=null )
						TriggerExitRuleEvent();
					_prevctx = _localctx;
					{
					State = 107;
					ErrorHandler.Sync(this);
					switch ( Interpreter.AdaptivePredict(TokenStream,1,Context) ) {
					case 1:
						{
						_localctx = new AndAlsoRuleContext(new ExpressionContext(_parentctx, _parentState));
						((AndAlsoRuleContext)_localctx).left = _prevctx;
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 101;
						if (!(Precpred(Context, 15))) throw new FailedPredicateException(this, "Precpred(Context, 15)");
						State = 102;
						Match(AND);
						State = 103;
						((AndAlsoRuleContext)_localctx).right = expression(16);
						}
						break;
					case 2:
						{
						_localctx = new OrElseRuleContext(new ExpressionContext(_parentctx, _parentState));
						((OrElseRuleContext)_localctx).left = _prevctx;
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 104;
						if (!(Precpred(Context, 14))) throw new FailedPredicateException(this, "Precpred(Context, 14)");
						State = 105;
						Match(OR);
						State = 106;
						((OrElseRuleContext)_localctx).right = expression(15);
						}
						break;
					}
					} 
				}
				State = 111;
				ErrorHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(TokenStream,2,Context);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			UnrollRecursionContexts(_parentctx);
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ArrayContext array() {
		ArrayContext _localctx = new ArrayContext(Context, State);
		EnterRule(_localctx, 4, RULE_array);
		int _la;
		try {
			_localctx = new ArrayRuleContext(_localctx);
			EnterOuterAlt(_localctx, 1);
			{
			State = 112;
			Match(T__3);
			State = 113;
			literal();
			State = 118;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			while (_la==T__4) {
				{
				{
				State = 114;
				Match(T__4);
				State = 115;
				literal();
				}
				}
				State = 120;
				ErrorHandler.Sync(this);
				_la = TokenStream.LA(1);
			}
			State = 121;
			Match(T__5);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public LiteralContext literal() {
		LiteralContext _localctx = new LiteralContext(Context, State);
		EnterRule(_localctx, 6, RULE_literal);
		try {
			State = 126;
			ErrorHandler.Sync(this);
			switch (TokenStream.LA(1)) {
			case VERSION:
			case DECIMAL:
			case INTEGER:
			case IPADDRESSV4:
			case TIMESTAMP:
				_localctx = new ComparableLiteralContext(_localctx);
				EnterOuterAlt(_localctx, 1);
				{
				State = 123;
				comparable_literal();
				}
				break;
			case NULL:
			case TRUE:
			case FALSE:
			case UUID:
				_localctx = new EqualityOnlyLiteralContext(_localctx);
				EnterOuterAlt(_localctx, 2);
				{
				State = 124;
				equality_only_literal();
				}
				break;
			case STRING:
				_localctx = new EqualityAndPatternLiteralContext(_localctx);
				EnterOuterAlt(_localctx, 3);
				{
				State = 125;
				equality_and_pattern_literal();
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Comparable_literalContext comparable_literal() {
		Comparable_literalContext _localctx = new Comparable_literalContext(Context, State);
		EnterRule(_localctx, 8, RULE_comparable_literal);
		try {
			State = 133;
			ErrorHandler.Sync(this);
			switch (TokenStream.LA(1)) {
			case INTEGER:
				_localctx = new IntegerRuleContext(_localctx);
				EnterOuterAlt(_localctx, 1);
				{
				State = 128;
				Match(INTEGER);
				}
				break;
			case DECIMAL:
				_localctx = new DecimalRuleContext(_localctx);
				EnterOuterAlt(_localctx, 2);
				{
				State = 129;
				Match(DECIMAL);
				}
				break;
			case VERSION:
				_localctx = new VersionRuleContext(_localctx);
				EnterOuterAlt(_localctx, 3);
				{
				State = 130;
				Match(VERSION);
				}
				break;
			case TIMESTAMP:
				_localctx = new TimestampRuleContext(_localctx);
				EnterOuterAlt(_localctx, 4);
				{
				State = 131;
				Match(TIMESTAMP);
				}
				break;
			case IPADDRESSV4:
				_localctx = new IpAddressV4RuleContext(_localctx);
				EnterOuterAlt(_localctx, 5);
				{
				State = 132;
				Match(IPADDRESSV4);
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Equality_only_literalContext equality_only_literal() {
		Equality_only_literalContext _localctx = new Equality_only_literalContext(Context, State);
		EnterRule(_localctx, 10, RULE_equality_only_literal);
		try {
			State = 139;
			ErrorHandler.Sync(this);
			switch (TokenStream.LA(1)) {
			case TRUE:
				_localctx = new BooleanTrueRuleContext(_localctx);
				EnterOuterAlt(_localctx, 1);
				{
				State = 135;
				Match(TRUE);
				}
				break;
			case FALSE:
				_localctx = new BooleanFalseRuleContext(_localctx);
				EnterOuterAlt(_localctx, 2);
				{
				State = 136;
				Match(FALSE);
				}
				break;
			case NULL:
				_localctx = new NullRuleContext(_localctx);
				EnterOuterAlt(_localctx, 3);
				{
				State = 137;
				Match(NULL);
				}
				break;
			case UUID:
				_localctx = new UuidRuleContext(_localctx);
				EnterOuterAlt(_localctx, 4);
				{
				State = 138;
				Match(UUID);
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Equality_and_pattern_literalContext equality_and_pattern_literal() {
		Equality_and_pattern_literalContext _localctx = new Equality_and_pattern_literalContext(Context, State);
		EnterRule(_localctx, 12, RULE_equality_and_pattern_literal);
		try {
			_localctx = new StringRuleContext(_localctx);
			EnterOuterAlt(_localctx, 1);
			{
			State = 141;
			Match(STRING);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public IdentifierContext identifier() {
		IdentifierContext _localctx = new IdentifierContext(Context, State);
		EnterRule(_localctx, 14, RULE_identifier);
		try {
			_localctx = new IdentifierRuleContext(_localctx);
			EnterOuterAlt(_localctx, 1);
			{
			State = 143;
			Match(ID);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public override bool Sempred(RuleContext _localctx, int ruleIndex, int predIndex) {
		switch (ruleIndex) {
		case 1: return expression_sempred((ExpressionContext)_localctx, predIndex);
		}
		return true;
	}
	private bool expression_sempred(ExpressionContext _localctx, int predIndex) {
		switch (predIndex) {
		case 0: return Precpred(Context, 15);
		case 1: return Precpred(Context, 14);
		}
		return true;
	}

	private static int[] _serializedATN = {
		4,1,38,146,2,0,7,0,2,1,7,1,2,2,7,2,2,3,7,3,2,4,7,4,2,5,7,5,2,6,7,6,2,7,7,7,
		1,0,1,0,1,0,
		1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,
		1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,
		1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,
		1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,
		1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,
		1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,
		1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,
		1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,
		1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,
		1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,
		3,1,100,8,1,1,1,1,1,1,1,1,1,1,1,1,1,5,1,108,8,1,10,1,12,1,111,9,1,
		1,2,1,2,1,2,1,2,5,2,117,8,2,10,2,12,2,120,9,2,1,2,1,2,
		1,3,1,3,1,3,3,3,127,8,3,1,4,1,4,1,4,1,4,1,4,3,4,134,8,4,
		1,5,1,5,1,5,1,5,3,5,140,8,5,1,6,1,6,1,7,1,7,1,7,
		0,1,2,8,0,2,4,6,8,10,12,14,0,0,167,
		0,16,1,0,0,0,2,99,1,0,0,0,4,112,1,0,0,0,6,126,1,0,0,0,8,133,1,0,0,0,
		10,139,1,0,0,0,12,141,1,0,0,0,14,143,1,0,0,0,16,17,3,2,1,0,17,18,5,0,0,1,
		18,1,1,0,0,0,19,20,6,1,-1,0,20,21,3,14,7,0,21,22,5,7,0,0,22,23,3,6,3,0,
		23,100,1,0,0,0,24,25,3,14,7,0,25,26,5,8,0,0,26,27,3,6,3,0,27,100,1,0,0,0,
		28,29,3,14,7,0,29,30,5,9,0,0,30,31,3,8,4,0,31,100,1,0,0,0,
		32,33,3,14,7,0,33,34,5,10,0,0,34,35,3,8,4,0,35,100,1,0,0,0,
		36,37,3,14,7,0,37,38,5,11,0,0,38,39,3,8,4,0,39,100,1,0,0,0,
		40,41,3,14,7,0,41,42,5,12,0,0,42,43,3,8,4,0,43,100,1,0,0,0,
		44,45,3,14,7,0,45,46,5,25,0,0,46,47,5,1,0,0,47,48,3,2,1,0,48,49,5,2,0,0,49,100,1,0,0,0,
		50,51,3,14,7,0,51,52,5,26,0,0,52,53,5,1,0,0,53,54,3,2,1,0,54,55,5,2,0,0,55,100,1,0,0,0,
		56,57,3,14,7,0,57,58,5,16,0,0,58,59,3,12,6,0,59,100,1,0,0,0,
		60,61,3,14,7,0,61,62,5,15,0,0,62,63,3,12,6,0,63,100,1,0,0,0,
		64,65,3,14,7,0,65,66,5,19,0,0,66,67,3,4,2,0,67,100,1,0,0,0,
		68,69,3,14,7,0,69,70,5,20,0,0,70,71,3,4,2,0,71,100,1,0,0,0,
		72,73,3,14,7,0,73,74,5,18,0,0,74,75,3,4,2,0,75,100,1,0,0,0,
		76,77,3,14,7,0,77,78,5,17,0,0,78,79,3,4,2,0,79,100,1,0,0,0,
		80,81,3,14,7,0,81,82,5,13,0,0,82,83,3,4,2,0,83,100,1,0,0,0,
		84,85,3,14,7,0,85,86,5,14,0,0,86,87,3,4,2,0,87,100,1,0,0,0,
		88,89,5,22,0,0,89,90,5,1,0,0,90,91,3,14,7,0,91,92,5,2,0,0,92,100,1,0,0,0,
		93,94,5,3,0,0,94,100,3,2,1,2,95,96,5,1,0,0,96,97,3,2,1,0,97,98,5,2,0,0,98,100,1,0,0,0,
		99,19,1,0,0,0,99,24,1,0,0,0,99,28,1,0,0,0,99,32,1,0,0,0,99,36,1,0,0,0,
		99,40,1,0,0,0,99,44,1,0,0,0,99,50,1,0,0,0,99,56,1,0,0,0,99,60,1,0,0,0,
		99,64,1,0,0,0,99,68,1,0,0,0,99,72,1,0,0,0,99,76,1,0,0,0,99,80,1,0,0,0,
		99,84,1,0,0,0,99,88,1,0,0,0,99,93,1,0,0,0,99,95,1,0,0,0,100,109,1,0,0,0,
		101,102,10,15,0,0,102,103,5,23,0,0,103,108,3,2,1,16,
		104,105,10,14,0,0,105,106,5,24,0,0,106,108,3,2,1,15,
		107,101,1,0,0,0,107,104,1,0,0,0,108,111,1,0,0,0,109,107,1,0,0,0,109,110,1,0,0,0,
		110,3,1,0,0,0,111,109,1,0,0,0,112,113,5,4,0,0,113,118,3,6,3,0,114,115,5,5,0,0,
		115,117,3,6,3,0,116,114,1,0,0,0,117,120,1,0,0,0,118,116,1,0,0,0,118,119,1,0,0,0,
		119,121,1,0,0,0,120,118,1,0,0,0,121,122,5,6,0,0,122,5,1,0,0,0,
		123,127,3,8,4,0,124,127,3,10,5,0,125,127,3,12,6,0,126,123,1,0,0,0,126,124,1,0,0,0,
		126,125,1,0,0,0,127,7,1,0,0,0,128,134,5,31,0,0,129,134,5,30,0,0,130,134,5,29,0,0,
		131,134,5,35,0,0,132,134,5,34,0,0,133,128,1,0,0,0,133,129,1,0,0,0,133,130,1,0,0,0,
		133,131,1,0,0,0,133,132,1,0,0,0,134,9,1,0,0,0,135,140,5,27,0,0,136,140,5,28,0,0,
		137,140,5,21,0,0,138,140,5,33,0,0,139,135,1,0,0,0,139,136,1,0,0,0,139,137,1,0,0,0,
		139,138,1,0,0,0,140,11,1,0,0,0,141,142,5,36,0,0,142,13,1,0,0,0,143,144,5,32,0,0,
		144,15,1,0,0,0,7,99,107,109,118,126,133,139
	};

	public static readonly ATN _ATN =
		new ATNDeserializer().Deserialize(_serializedATN);

	public class ParseRulesContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode Eof() { return GetToken(RulesEngineGrammarV2Parser.Eof, 0); }
		public ParseRulesContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_parseRules; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterParseRules(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitParseRules(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitParseRules(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ExpressionContext : ParserRuleContext {
		public ExpressionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_expression; } }
		public ExpressionContext() { }
		public virtual void CopyFrom(ExpressionContext context) {
			base.CopyFrom(context);
		}
	}
	public class NotEqualRuleContext : ExpressionContext {
		public IdentifierContext left;
		public LiteralContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NOT_EQUALS() { return GetToken(RulesEngineGrammarV2Parser.NOT_EQUALS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public LiteralContext literal() {
			return GetRuleContext<LiteralContext>(0);
		}
		public NotEqualRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterNotEqualRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitNotEqualRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitNotEqualRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class NotInRuleContext : ExpressionContext {
		public IdentifierContext left;
		public ArrayContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NOT_IN() { return GetToken(RulesEngineGrammarV2Parser.NOT_IN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ArrayContext array() {
			return GetRuleContext<ArrayContext>(0);
		}
		public NotInRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterNotInRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitNotInRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitNotInRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class NotContainsRuleContext : ExpressionContext {
		public IdentifierContext left;
		public ArrayContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NOT_CONTAINS() { return GetToken(RulesEngineGrammarV2Parser.NOT_CONTAINS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ArrayContext array() {
			return GetRuleContext<ArrayContext>(0);
		}
		public NotContainsRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterNotContainsRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitNotContainsRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitNotContainsRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class AllRuleContext : ExpressionContext {
		public IdentifierContext left;
		public IToken right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode ALL() { return GetToken(RulesEngineGrammarV2Parser.ALL, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		public AllRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterAllRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitAllRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitAllRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class LikeRuleContext : ExpressionContext {
		public IdentifierContext left;
		public Equality_and_pattern_literalContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode LIKE() { return GetToken(RulesEngineGrammarV2Parser.LIKE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public Equality_and_pattern_literalContext equality_and_pattern_literal() {
			return GetRuleContext<Equality_and_pattern_literalContext>(0);
		}
		public LikeRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterLikeRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitLikeRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitLikeRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class InRuleContext : ExpressionContext {
		public IdentifierContext left;
		public ArrayContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode IN() { return GetToken(RulesEngineGrammarV2Parser.IN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ArrayContext array() {
			return GetRuleContext<ArrayContext>(0);
		}
		public InRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterInRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitInRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitInRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class NegationRuleContext : ExpressionContext {
		public ExpressionContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		public NegationRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterNegationRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitNegationRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitNegationRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class GreaterThanOrEqualContext : ExpressionContext {
		public IdentifierContext left;
		public Comparable_literalContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode GREATER_THAN_OR_EQUALS() { return GetToken(RulesEngineGrammarV2Parser.GREATER_THAN_OR_EQUALS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public Comparable_literalContext comparable_literal() {
			return GetRuleContext<Comparable_literalContext>(0);
		}
		public GreaterThanOrEqualContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterGreaterThanOrEqual(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitGreaterThanOrEqual(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitGreaterThanOrEqual(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class GreaterThanRuleContext : ExpressionContext {
		public IdentifierContext left;
		public Comparable_literalContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode GREATER_THAN() { return GetToken(RulesEngineGrammarV2Parser.GREATER_THAN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public Comparable_literalContext comparable_literal() {
			return GetRuleContext<Comparable_literalContext>(0);
		}
		public GreaterThanRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterGreaterThanRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitGreaterThanRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitGreaterThanRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class LessThanRuleContext : ExpressionContext {
		public IdentifierContext left;
		public Comparable_literalContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode LESS_THAN() { return GetToken(RulesEngineGrammarV2Parser.LESS_THAN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public Comparable_literalContext comparable_literal() {
			return GetRuleContext<Comparable_literalContext>(0);
		}
		public LessThanRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterLessThanRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitLessThanRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitLessThanRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class LessThanOrEqualRuleContext : ExpressionContext {
		public IdentifierContext left;
		public Comparable_literalContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode LESS_THAN_OR_EQUALS() { return GetToken(RulesEngineGrammarV2Parser.LESS_THAN_OR_EQUALS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public Comparable_literalContext comparable_literal() {
			return GetRuleContext<Comparable_literalContext>(0);
		}
		public LessThanOrEqualRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterLessThanOrEqualRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitLessThanOrEqualRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitLessThanOrEqualRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class OrElseRuleContext : ExpressionContext {
		public ExpressionContext left;
		public ExpressionContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode OR() { return GetToken(RulesEngineGrammarV2Parser.OR, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public OrElseRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterOrElseRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitOrElseRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitOrElseRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class AnyRuleContext : ExpressionContext {
		public IdentifierContext left;
		public IToken right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode ANY() { return GetToken(RulesEngineGrammarV2Parser.ANY, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		public AnyRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterAnyRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitAnyRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitAnyRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class NotIntersectsRuleContext : ExpressionContext {
		public IdentifierContext left;
		public ArrayContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NOT_INTERSECTS() { return GetToken(RulesEngineGrammarV2Parser.NOT_INTERSECTS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ArrayContext array() {
			return GetRuleContext<ArrayContext>(0);
		}
		public NotIntersectsRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterNotIntersectsRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitNotIntersectsRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitNotIntersectsRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class ContainsRuleContext : ExpressionContext {
		public IdentifierContext left;
		public ArrayContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode CONTAINS() { return GetToken(RulesEngineGrammarV2Parser.CONTAINS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ArrayContext array() {
			return GetRuleContext<ArrayContext>(0);
		}
		public ContainsRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterContainsRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitContainsRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitContainsRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class AndAlsoRuleContext : ExpressionContext {
		public ExpressionContext left;
		public ExpressionContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode AND() { return GetToken(RulesEngineGrammarV2Parser.AND, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public AndAlsoRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterAndAlsoRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitAndAlsoRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitAndAlsoRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class IntersectsRuleContext : ExpressionContext {
		public IdentifierContext left;
		public ArrayContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode INTERSECTS() { return GetToken(RulesEngineGrammarV2Parser.INTERSECTS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ArrayContext array() {
			return GetRuleContext<ArrayContext>(0);
		}
		public IntersectsRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterIntersectsRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitIntersectsRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitIntersectsRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class NotNullRuleContext : ExpressionContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NOT_NULL() { return GetToken(RulesEngineGrammarV2Parser.NOT_NULL, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		public NotNullRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterNotNullRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitNotNullRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitNotNullRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class NotLikeRuleContext : ExpressionContext {
		public IdentifierContext left;
		public Equality_and_pattern_literalContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NOT_LIKE() { return GetToken(RulesEngineGrammarV2Parser.NOT_LIKE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public Equality_and_pattern_literalContext equality_and_pattern_literal() {
			return GetRuleContext<Equality_and_pattern_literalContext>(0);
		}
		public NotLikeRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterNotLikeRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitNotLikeRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitNotLikeRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class ParenthesisRuleContext : ExpressionContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		public ParenthesisRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterParenthesisRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitParenthesisRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitParenthesisRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class EqualRuleContext : ExpressionContext {
		public IdentifierContext left;
		public LiteralContext right;
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode EQUALS() { return GetToken(RulesEngineGrammarV2Parser.EQUALS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public IdentifierContext identifier() {
			return GetRuleContext<IdentifierContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public LiteralContext literal() {
			return GetRuleContext<LiteralContext>(0);
		}
		public EqualRuleContext(ExpressionContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterEqualRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitEqualRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitEqualRule(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ArrayContext : ParserRuleContext {
		public ArrayContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_array; } }
		public ArrayContext() { }
		public virtual void CopyFrom(ArrayContext context) {
			base.CopyFrom(context);
		}
	}
	public class ArrayRuleContext : ArrayContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public LiteralContext[] literal() {
			return GetRuleContexts<LiteralContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public LiteralContext literal(int i) {
			return GetRuleContext<LiteralContext>(i);
		}
		public ArrayRuleContext(ArrayContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterArrayRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitArrayRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitArrayRule(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class LiteralContext : ParserRuleContext {
		public LiteralContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_literal; } }
		public LiteralContext() { }
		public virtual void CopyFrom(LiteralContext context) {
			base.CopyFrom(context);
		}
	}
	public class EqualityOnlyLiteralContext : LiteralContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public Equality_only_literalContext equality_only_literal() {
			return GetRuleContext<Equality_only_literalContext>(0);
		}
		public EqualityOnlyLiteralContext(LiteralContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterEqualityOnlyLiteral(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitEqualityOnlyLiteral(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitEqualityOnlyLiteral(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class ComparableLiteralContext : LiteralContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public Comparable_literalContext comparable_literal() {
			return GetRuleContext<Comparable_literalContext>(0);
		}
		public ComparableLiteralContext(LiteralContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterComparableLiteral(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitComparableLiteral(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitComparableLiteral(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class EqualityAndPatternLiteralContext : LiteralContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public Equality_and_pattern_literalContext equality_and_pattern_literal() {
			return GetRuleContext<Equality_and_pattern_literalContext>(0);
		}
		public EqualityAndPatternLiteralContext(LiteralContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterEqualityAndPatternLiteral(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitEqualityAndPatternLiteral(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitEqualityAndPatternLiteral(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Comparable_literalContext : ParserRuleContext {
		public Comparable_literalContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_comparable_literal; } }
		public Comparable_literalContext() { }
		public virtual void CopyFrom(Comparable_literalContext context) {
			base.CopyFrom(context);
		}
	}
	public class IpAddressV4RuleContext : Comparable_literalContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode IPADDRESSV4() { return GetToken(RulesEngineGrammarV2Parser.IPADDRESSV4, 0); }
		public IpAddressV4RuleContext(Comparable_literalContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterIpAddressV4Rule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitIpAddressV4Rule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitIpAddressV4Rule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class TimestampRuleContext : Comparable_literalContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode TIMESTAMP() { return GetToken(RulesEngineGrammarV2Parser.TIMESTAMP, 0); }
		public TimestampRuleContext(Comparable_literalContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterTimestampRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitTimestampRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitTimestampRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class DecimalRuleContext : Comparable_literalContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode DECIMAL() { return GetToken(RulesEngineGrammarV2Parser.DECIMAL, 0); }
		public DecimalRuleContext(Comparable_literalContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterDecimalRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitDecimalRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitDecimalRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class IntegerRuleContext : Comparable_literalContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode INTEGER() { return GetToken(RulesEngineGrammarV2Parser.INTEGER, 0); }
		public IntegerRuleContext(Comparable_literalContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterIntegerRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitIntegerRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitIntegerRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class VersionRuleContext : Comparable_literalContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode VERSION() { return GetToken(RulesEngineGrammarV2Parser.VERSION, 0); }
		public VersionRuleContext(Comparable_literalContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterVersionRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitVersionRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitVersionRule(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Equality_only_literalContext : ParserRuleContext {
		public Equality_only_literalContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_equality_only_literal; } }
		public Equality_only_literalContext() { }
		public virtual void CopyFrom(Equality_only_literalContext context) {
			base.CopyFrom(context);
		}
	}
	public class UuidRuleContext : Equality_only_literalContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode UUID() { return GetToken(RulesEngineGrammarV2Parser.UUID, 0); }
		public UuidRuleContext(Equality_only_literalContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterUuidRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitUuidRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitUuidRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class NullRuleContext : Equality_only_literalContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NULL() { return GetToken(RulesEngineGrammarV2Parser.NULL, 0); }
		public NullRuleContext(Equality_only_literalContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterNullRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitNullRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitNullRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class BooleanTrueRuleContext : Equality_only_literalContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode TRUE() { return GetToken(RulesEngineGrammarV2Parser.TRUE, 0); }
		public BooleanTrueRuleContext(Equality_only_literalContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterBooleanTrueRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitBooleanTrueRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitBooleanTrueRule(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class BooleanFalseRuleContext : Equality_only_literalContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode FALSE() { return GetToken(RulesEngineGrammarV2Parser.FALSE, 0); }
		public BooleanFalseRuleContext(Equality_only_literalContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterBooleanFalseRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitBooleanFalseRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitBooleanFalseRule(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Equality_and_pattern_literalContext : ParserRuleContext {
		public Equality_and_pattern_literalContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_equality_and_pattern_literal; } }
		public Equality_and_pattern_literalContext() { }
		public virtual void CopyFrom(Equality_and_pattern_literalContext context) {
			base.CopyFrom(context);
		}
	}
	public class StringRuleContext : Equality_and_pattern_literalContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode STRING() { return GetToken(RulesEngineGrammarV2Parser.STRING, 0); }
		public StringRuleContext(Equality_and_pattern_literalContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterStringRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitStringRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitStringRule(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class IdentifierContext : ParserRuleContext {
		public IdentifierContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_identifier; } }
		public IdentifierContext() { }
		public virtual void CopyFrom(IdentifierContext context) {
			base.CopyFrom(context);
		}
	}
	public class IdentifierRuleContext : IdentifierContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode ID() { return GetToken(RulesEngineGrammarV2Parser.ID, 0); }
		public IdentifierRuleContext(IdentifierContext context) { CopyFrom(context); }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.EnterIdentifierRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			IRulesEngineGrammarV2Listener typedListener = listener as IRulesEngineGrammarV2Listener;
			if (typedListener != null) typedListener.ExitIdentifierRule(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IRulesEngineGrammarV2Visitor<TResult> typedVisitor = visitor as IRulesEngineGrammarV2Visitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitIdentifierRule(this);
			else return visitor.VisitChildren(this);
		}
	}
}
} // namespace LanvaRen.UEM.RulesEngine.Grammar.V2
