// Rules Engine Grammar V2.
// The parser rules follow RulesEngineGrammarV2Parser.cs (generating from this file gives the same
// serialized ATN); the lexer rules are worked out from the token vocabulary and from the text the
// query builder and the visitors read. RulesEngineGrammarV2Lexer.cs is generated from this file
// (ANTLR 4.13, C# target, -visitor -listener, namespace LanvaRen.UEM.RulesEngine.Grammar.V2).
grammar RulesEngineGrammarV2;

parseRules
    : expression EOF
    ;

expression
    : left=identifier EQUALS right=literal                              #EqualRule
    | left=identifier NOT_EQUALS right=literal                          #NotEqualRule
    | left=identifier LESS_THAN right=comparable_literal                #LessThanRule
    | left=identifier LESS_THAN_OR_EQUALS right=comparable_literal      #LessThanOrEqualRule
    | left=identifier GREATER_THAN right=comparable_literal             #GreaterThanRule
    | left=identifier GREATER_THAN_OR_EQUALS right=comparable_literal   #GreaterThanOrEqual
    | left=expression AND right=expression                              #AndAlsoRule
    | left=expression OR right=expression                               #OrElseRule
    | left=identifier ANY right='(' expression ')'                      #AnyRule
    | left=identifier ALL right='(' expression ')'                      #AllRule
    | left=identifier LIKE right=equality_and_pattern_literal           #LikeRule
    | left=identifier NOT_LIKE right=equality_and_pattern_literal       #NotLikeRule
    | left=identifier INTERSECTS right=array                            #IntersectsRule
    | left=identifier NOT_INTERSECTS right=array                        #NotIntersectsRule
    | left=identifier IN right=array                                    #InRule
    | left=identifier NOT_IN right=array                                #NotInRule
    | left=identifier CONTAINS right=array                              #ContainsRule
    | left=identifier NOT_CONTAINS right=array                          #NotContainsRule
    | NOT_NULL '(' identifier ')'                                       #NotNullRule
    | '!' right=expression                                              #NegationRule
    | '(' expression ')'                                                #ParenthesisRule
    ;

array
    : '[' literal (',' literal)* ']'                                    #ArrayRule
    ;

literal
    : comparable_literal                                                #ComparableLiteral
    | equality_only_literal                                             #EqualityOnlyLiteral
    | equality_and_pattern_literal                                      #EqualityAndPatternLiteral
    ;

comparable_literal
    : INTEGER                                                           #IntegerRule
    | DECIMAL                                                           #DecimalRule
    | VERSION                                                           #VersionRule
    | TIMESTAMP                                                         #TimestampRule
    | IPADDRESSV4                                                       #IpAddressV4Rule
    ;

equality_only_literal
    : TRUE                                                              #BooleanTrueRule
    | FALSE                                                             #BooleanFalseRule
    | NULL                                                              #NullRule
    | UUID                                                              #UuidRule
    ;

equality_and_pattern_literal
    : STRING                                                            #StringRule
    ;

identifier
    : ID                                                                #IdentifierRule
    ;

// Operators: the symbols are exact; the words take any letter case, and the two-word operators
// are written with blanks between the words ("NOT IN", "NOT NULL").
EQUALS                  : '==' ;
NOT_EQUALS              : '!=' ;
LESS_THAN               : '<' ;
LESS_THAN_OR_EQUALS     : '<=' ;
GREATER_THAN            : '>' ;
GREATER_THAN_OR_EQUALS  : '>=' ;
CONTAINS                : C O N T A I N S ;
NOT_CONTAINS            : N O T BLANK+ C O N T A I N S ;
NOT_LIKE                : N O T BLANK+ L I K E ;
LIKE                    : L I K E ;
NOT_IN                  : N O T BLANK+ I N ;
IN                      : I N ;
INTERSECTS              : I N T E R S E C T S ;
NOT_INTERSECTS          : N O T BLANK+ I N T E R S E C T S ;
NULL                    : N U L L ;
NOT_NULL                : N O T BLANK+ N U L L ;
AND                     : A N D ;
OR                      : O R ;
ANY                     : A N Y ;
ALL                     : A L L ;
TRUE                    : T R U E ;
FALSE                   : F A L S E ;

// Literals.
// A version has three to six dot-separated parts (UemVersion): 1.2.3, 10.0.19041.1, 1.2.3.beta.
VERSION                 : DIGIT+ '.' DIGIT+ '.' DIGIT+ ('.' [a-zA-Z0-9_\-]+)* ;
DECIMAL                 : '-'? DIGIT+ '.' DIGIT+ ;
INTEGER                 : '-'? DIGIT+ ;
// Attribute paths: dot-separated names, e.g. Device.OperatingSystem.Version.
ID                      : [a-zA-Z_] [a-zA-Z_0-9.]* ;
UUID                    : HEX HEX HEX HEX HEX HEX HEX HEX '-' HEX HEX HEX HEX '-' HEX HEX HEX HEX '-' HEX HEX HEX HEX '-' HEX HEX HEX HEX HEX HEX HEX HEX HEX HEX HEX HEX ;
// An IPv4 address is written in backticks (a bare one reads as a version): `10.0.0.1`.
IPADDRESSV4             : '`' BLANK* DIGIT+ '.' DIGIT+ '.' DIGIT+ '.' DIGIT+ BLANK* '`' ;
// ISO 8601 date or date and time, e.g. 2024-01-05T10:30:00+02:00 (as the query builder writes it).
TIMESTAMP               : DIGIT DIGIT DIGIT DIGIT '-' DIGIT DIGIT '-' DIGIT DIGIT
                          ('T' DIGIT DIGIT ':' DIGIT DIGIT (':' DIGIT DIGIT ('.' DIGIT+)?)? ('Z' | UTCOFFSET)?)? ;
// Strings in double quotes (as JSON writes them) or single quotes.
STRING                  : '"' ('\\' . | ~["\\\r\n])* '"'
                        | '\'' ('\\' . | ~['\\\r\n])* '\''
                        ;
UTCOFFSET               : ('+' | '-') DIGIT DIGIT ':' DIGIT DIGIT ;

WS                      : [ \t\r\n]+ -> skip ;

fragment BLANK : [ \t] ;
fragment DIGIT : [0-9] ;
fragment HEX   : [0-9a-fA-F] ;
fragment A : [aA] ;
fragment C : [cC] ;
fragment D : [dD] ;
fragment E : [eE] ;
fragment F : [fF] ;
fragment I : [iI] ;
fragment K : [kK] ;
fragment L : [lL] ;
fragment N : [nN] ;
fragment O : [oO] ;
fragment R : [rR] ;
fragment S : [sS] ;
fragment T : [tT] ;
fragment U : [uU] ;
fragment Y : [yY] ;
