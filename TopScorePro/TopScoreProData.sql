-- Question database for the exam-practice app (DAT edition).
-- Build:  sqlite3 <database file> < <this file>
--
-- t_Questions holds the student's state for each item, st_Questions holds the item content;
-- the app joins them on (TestNumber, TestSection, QuestionNumber). A few items of each kind are
-- written by hand below, the rest of the science items and every standard-score row are
-- generated with SQL.

PRAGMA foreign_keys = OFF;
BEGIN TRANSACTION;

-- ---------------------------------------------------------------------------------------------
-- Schema
-- ---------------------------------------------------------------------------------------------

CREATE TABLE t_System (
    TestType   TEXT NOT NULL,
    UserInfo1  TEXT DEFAULT '',
    UserInfo2  TEXT DEFAULT '',
    LicenseID  TEXT DEFAULT ''
);

CREATE TABLE t_Options (
    EnableTimer      INTEGER NOT NULL DEFAULT 1,
    EnablePaceSetter INTEGER NOT NULL DEFAULT 0,
    TestSelected     TEXT,
    TimeAllotted     TEXT,
    TestNumber       INTEGER
);

CREATE TABLE lt_TestNumbers (
    TestNumber INTEGER PRIMARY KEY
);

-- Read with "SELECT * FROM lt_Tests" (no ORDER BY), so rows are listed in insertion order.
CREATE TABLE lt_Tests (
    TestSection  TEXT NOT NULL,
    TimeAllotted TEXT NOT NULL          -- H:MM:SS
);

CREATE TABLE t_Questions (
    UniqueID          INTEGER PRIMARY KEY,
    TestNumber        INTEGER NOT NULL,
    TestSection       TEXT NOT NULL,
    QuestionNumber    INTEGER NOT NULL,
    QuestionOrder     INTEGER NOT NULL,
    GeneralTopic      TEXT NOT NULL,
    SubTopic          TEXT,
    Answer            TEXT DEFAULT '',
    CorrectAnswer     TEXT,
    CorrectlyAnswered INTEGER NOT NULL DEFAULT 0,
    Marked            INTEGER NOT NULL DEFAULT 0,
    TimeToAnswer      TEXT NOT NULL DEFAULT '1899-12-30 00:00:00',
    UNIQUE (TestNumber, TestSection, QuestionNumber)
);

-- UniqueID must stay below 32768: the app converts it with Convert.ToInt16.
CREATE TABLE st_Questions (
    UniqueID          INTEGER PRIMARY KEY CHECK (UniqueID < 30000),
    TestNumber        INTEGER NOT NULL,
    TestSection       TEXT NOT NULL,
    QuestionNumber    INTEGER NOT NULL,
    Question_Text     TEXT,
    Question_OLE_Long BLOB,
    AnswerA_Text      TEXT,
    AnswerB_Text      TEXT,
    AnswerC_Text      TEXT,
    AnswerD_Text      TEXT,
    AnswerE_Text      TEXT,
    AnswerA_OLE       BLOB,
    AnswerB_OLE       BLOB,
    AnswerC_OLE       BLOB,
    AnswerD_OLE       BLOB,
    AnswerE_OLE       BLOB,
    Solution_Text     TEXT,
    SolutionControl   INTEGER,                       -- 1 shows the Solution button; 0/NULL hide it
    ExhibitControl    INTEGER NOT NULL DEFAULT 0,    -- 2 periodic table, 3 reading passage
    PassageID         INTEGER,
    UNIQUE (TestNumber, TestSection, QuestionNumber)
);

CREATE TABLE lt_ReadingPassages (
    PassageID    INTEGER PRIMARY KEY,
    ReaComPasRTF TEXT
);

CREATE TABLE lt_StandardScores (
    TestSection   TEXT NOT NULL,
    RawScore      INTEGER NOT NULL,
    StandardScore INTEGER NOT NULL,
    PRIMARY KEY (TestSection, RawScore)
);

CREATE TABLE t_Scores (
    TestNumber      INTEGER,
    TestSection     TEXT,
    TimeStamp       TEXT,
    PercentCorrect  TEXT,
    StandardScore   INTEGER,
    RawScore        INTEGER,
    NumberIncorrect INTEGER
);

-- ---------------------------------------------------------------------------------------------
-- Settings and lookup tables
-- ---------------------------------------------------------------------------------------------

INSERT INTO t_System (TestType, UserInfo1, UserInfo2, LicenseID) VALUES ('DAT', '', '', '');

INSERT INTO lt_TestNumbers (TestNumber) VALUES (1);

INSERT INTO lt_Tests (TestSection, TimeAllotted) VALUES
    ('Complete Test',          '4:15:00'),
    ('Natural Science',        '1:30:00'),
    ('Biology',                '0:36:00'),
    ('Chemistry',              '0:27:00'),
    ('Organic Chemistry',      '0:27:00'),
    ('Perceptual Ability',     '1:00:00'),
    ('Reading Comprehension',  '1:00:00'),
    ('Quantitative Reasoning', '0:45:00');

INSERT INTO t_Options (EnableTimer, EnablePaceSetter, TestSelected, TimeAllotted, TestNumber)
SELECT 1, 0, 'Complete Test', TimeAllotted, 1 FROM lt_Tests WHERE TestSection = 'Complete Test';

-- ---------------------------------------------------------------------------------------------
-- Staging: one row per item of test 1, later split into st_Questions and t_Questions.
-- img = 1 puts the blank PNG in Question_OLE_Long, aimg = 1 puts it in AnswerA_OLE..AnswerE_OLE.
-- ---------------------------------------------------------------------------------------------

CREATE TEMP TABLE png (b BLOB);
-- 1x1 white greyscale PNG, reused for every picture.
INSERT INTO png VALUES (X'89504E470D0A1A0A0000000D49484452000000010000000108000000003A7E9B550000000A4944415478DA63F80F00010101001CB08C990000000049454E44AE426082');

CREATE TEMP TABLE sec (name TEXT PRIMARY KEY, base INTEGER);
INSERT INTO sec VALUES
    ('Biology', 1000), ('Chemistry', 2000), ('Organic Chemistry', 3000),
    ('Perceptual Ability', 4000), ('Reading Comprehension', 5000), ('Quantitative Reasoning', 6000);

CREATE TEMP TABLE q (
    s TEXT, n INTEGER, o INTEGER, gt TEXT, st TEXT, ca TEXT,
    qt TEXT, img INTEGER DEFAULT 0,
    a TEXT, b TEXT, c TEXT, d TEXT, e TEXT, aimg INTEGER DEFAULT 0,
    sol TEXT, sc INTEGER, ex INTEGER DEFAULT 0, pid INTEGER
);

-- Section instructions (QuestionNumber 0, QuestionOrder 0).
INSERT INTO q (s, n, o, gt, st, ca, qt, img, sc, ex) VALUES
    ('Biology', 0, 0, 'Instructions', '', NULL,
     '<b>Biology</b><br/>This part contains 40 questions. Each question is followed by five suggested answers. Choose the one best answer and click its option button. You may mark a question to return to it before the section ends.', 0, 0, 0),
    ('Chemistry', 0, 0, 'Instructions', '', NULL,
     '<b>General Chemistry</b><br/>This part contains 30 questions (numbers 41 to 70). A periodic table is available on every question through the EXHIBIT button. Choose the one best answer.', 0, 0, 0),
    ('Organic Chemistry', 0, 0, 'Instructions', '', NULL,
     '<b>Organic Chemistry</b><br/>This part contains 30 questions (numbers 71 to 100). Choose the one best answer to each question.', 0, 0, 0),
    ('Perceptual Ability', 0, 0, 'Instructions', '', NULL, NULL, 1, 0, 0),
    ('Reading Comprehension', 0, 0, 'Instructions', '', NULL,
     '<b>Reading Comprehension</b><br/>Read the passage carefully. The questions that follow are based on its content. The passage stays on screen and can also be opened with the EXHIBIT button.', 0, 0, 0),
    ('Quantitative Reasoning', 0, 0, 'Instructions', '', NULL,
     '<b>Quantitative Reasoning</b><br/>Solve each problem and choose the best answer. A basic calculator is available through the CALCULATOR button.', 0, 0, 0);

-- Hand-written Biology items: ordinary text (1), letters-only answers (2), text plus picture (3).
INSERT INTO q (s, n, o, gt, st, ca, qt, img, a, b, c, d, e, sol, sc, ex) VALUES
    ('Biology', 1, 1, 'Biology', 'Cell Biology', 'C',
     'Which organelle is the main site of ATP production in a eukaryotic cell?', 0,
     'Ribosome', 'Golgi apparatus', 'Mitochondrion', 'Lysosome', 'Smooth endoplasmic reticulum',
     '<p>Oxidative phosphorylation takes place on the inner membrane of the <b>mitochondrion</b>, which produces most of the cell''s ATP. Ribosomes make protein, the Golgi packages it, and lysosomes digest material.</p>', 1, 0),
    ('Biology', 2, 2, 'Biology', 'Genetics', 'B',
     '<p>Two heterozygous tall pea plants (Tt) are crossed. Which choice gives the expected ratio of tall to short offspring?</p><p>A. 1 : 1<br/>B. 3 : 1<br/>C. 1 : 2 : 1<br/>D. 9 : 3 : 3 : 1<br/>E. all tall</p>', 0,
     'A', 'B', 'C', 'D', 'E', NULL, 0, 0),
    ('Biology', 3, 3, 'Biology', 'Anatomy', 'D',
     'The structure shown in the figure carries oxygenated blood from the lungs to the heart. Which vessel is it?', 1,
     'Pulmonary artery', 'Superior vena cava', 'Aorta', 'Pulmonary vein', 'Coronary sinus', NULL, NULL, 0);

-- Hand-written Chemistry and Organic Chemistry items (Chemistry always offers the periodic table).
INSERT INTO q (s, n, o, gt, st, ca, qt, a, b, c, d, e, sol, sc, ex) VALUES
    ('Chemistry', 41, 41, 'Chemistry', 'Stoichiometry', 'A',
     'How many moles of water are produced when 4 moles of hydrogen gas react completely with excess oxygen? (2H<sub>2</sub> + O<sub>2</sub> &rarr; 2H<sub>2</sub>O)',
     '4', '2', '8', '1', '6',
     '<p>The balanced equation gives 2 mol H<sub>2</sub>O for every 2 mol H<sub>2</sub>, a 1 : 1 ratio. So 4 mol H<sub>2</sub> yields <b>4 mol</b> H<sub>2</sub>O.</p>', 1, 2),
    ('Chemistry', 42, 42, 'Chemistry', 'Acids and Bases', 'E',
     'What is the pH of a 0.001 M solution of HCl at 25 &deg;C?',
     '1', '11', '7', '0.001', '3', NULL, 0, 2),
    ('Organic Chemistry', 71, 71, 'Organic Chemistry', 'Nomenclature', 'B',
     'Which compound is an isomer of butane?',
     'Propane', '2-Methylpropane', 'Cyclobutane', '1-Butene', 'Pentane', NULL, 0, 0);

-- Generated science items: Biology 4-40, Chemistry 43-70, Organic Chemistry 72-100.
WITH RECURSIVE k(n) AS (SELECT 4 UNION ALL SELECT n + 1 FROM k WHERE n < 100),
g(s, n, ex) AS (
    SELECT 'Biology', n, 0 FROM k WHERE n BETWEEN 4 AND 40
    UNION ALL SELECT 'Chemistry', n, 2 FROM k WHERE n BETWEEN 43 AND 70
    UNION ALL SELECT 'Organic Chemistry', n, 0 FROM k WHERE n BETWEEN 72 AND 100
)
INSERT INTO q (s, n, o, gt, st, ca, qt, a, b, c, d, e, sol, sc, ex)
SELECT s, n, n, s,
       CASE s
           WHEN 'Biology' THEN CASE n % 4 WHEN 0 THEN 'Cell Biology' WHEN 1 THEN 'Genetics'
                                          WHEN 2 THEN 'Physiology' ELSE 'Ecology' END
           WHEN 'Chemistry' THEN CASE n % 3 WHEN 0 THEN 'Stoichiometry' WHEN 1 THEN 'Gases'
                                            ELSE 'Equilibrium' END
           ELSE CASE n % 3 WHEN 0 THEN 'Reactions' WHEN 1 THEN 'Nomenclature'
                           ELSE 'Stereochemistry' END
       END,
       substr('ABCDE', (n - 1) % 5 + 1, 1),
       s || ' question ' || n,
       'Choice A', 'Choice B', 'Choice C', 'Choice D', 'Choice E',
       CASE WHEN n % 10 = 7 THEN 'The correct choice is ' || substr('ABCDE', (n - 1) % 5 + 1, 1) || '.' END,
       CASE WHEN n % 10 = 7 THEN 1 WHEN n % 15 = 0 THEN NULL ELSE 0 END,
       ex
FROM g;

-- Perceptual Ability: picture question, picture answers, no text.
INSERT INTO q (s, n, o, gt, st, ca, qt, img, a, b, c, d, e, aimg, sol, sc, ex) VALUES
    ('Perceptual Ability', 1, 1, 'Perceptual Ability', 'Apertures',        'C', NULL, 1, NULL, NULL, NULL, NULL, NULL, 1, NULL, 0, 0),
    ('Perceptual Ability', 2, 2, 'Perceptual Ability', 'View Recognition', 'A', NULL, 1, NULL, NULL, NULL, NULL, NULL, 1, NULL, 0, 0),
    ('Perceptual Ability', 3, 3, 'Perceptual Ability', 'Cube Counting',    'E', NULL, 1, NULL, NULL, NULL, NULL, NULL, 1, NULL, 0, 0);

-- Reading Comprehension: all on passage 1.
INSERT INTO q (s, n, o, gt, st, ca, qt, a, b, c, d, e, sol, sc, ex, pid) VALUES
    ('Reading Comprehension', 1, 1, 'Reading Comprehension', 'Main Idea', 'B',
     'Which statement best expresses the main idea of the passage?',
     'Enamel can regrow once it has been lost.',
     'Enamel is hard because of its mineral structure, but it cannot repair itself.',
     'Fluoride is harmful to tooth enamel.',
     'Dentin is harder than enamel.',
     'Saliva dissolves enamel crystals.',
     '<p>The passage explains why enamel is so hard (tightly packed hydroxyapatite crystals) and stresses that, having no living cells, it cannot regenerate. Choice B joins both points.</p>', 1, 3, 1),
    ('Reading Comprehension', 2, 2, 'Reading Comprehension', 'Detail', 'D',
     'According to the passage, enamel cannot repair itself because',
     'it contains too much fluoride',
     'it is softer than dentin',
     'saliva removes its minerals',
     'the cells that formed it are lost once the tooth erupts',
     'it is not exposed to the mouth', NULL, 0, 3, 1),
    ('Reading Comprehension', 3, 3, 'Reading Comprehension', 'Inference', 'A',
     'The author would most likely agree that a dental sealant is valuable mainly because it',
     'protects enamel that the body could not replace',
     'makes enamel grow thicker',
     'replaces the need for saliva',
     'turns dentin into enamel',
     'removes fluoride from the tooth surface', NULL, NULL, 3, 1);

-- Quantitative Reasoning: plain text items, calculator offered by the app.
INSERT INTO q (s, n, o, gt, st, ca, qt, a, b, c, d, e, sol, sc, ex) VALUES
    ('Quantitative Reasoning', 1, 1, 'Quantitative Reasoning', 'Algebra', 'C',
     'If 3<i>x</i> + 7 = 25, what is the value of <i>x</i>?',
     '4', '5', '6', '7', '8',
     '<p>Subtract 7 from both sides: 3<i>x</i> = 18. Divide by 3: <i>x</i> = <b>6</b>.</p>', 1, 0),
    ('Quantitative Reasoning', 2, 2, 'Quantitative Reasoning', 'Percentages', 'B',
     'A lab coat priced at $40 is sold at a 15% discount. What is the sale price?',
     '$32.00', '$34.00', '$35.00', '$36.00', '$38.50', NULL, 0, 0),
    ('Quantitative Reasoning', 3, 3, 'Quantitative Reasoning', 'Probability', 'E',
     'A bag holds 3 red and 5 blue marbles. Two are drawn without replacement. What is the probability that both are red?',
     '9/64', '1/8', '3/8', '1/4', '3/28', NULL, NULL, 0);

-- ---------------------------------------------------------------------------------------------
-- Split the staging rows into the two question tables (test 1, ids = 10000*test + base + number).
-- ---------------------------------------------------------------------------------------------

INSERT INTO st_Questions (UniqueID, TestNumber, TestSection, QuestionNumber, Question_Text, Question_OLE_Long,
    AnswerA_Text, AnswerB_Text, AnswerC_Text, AnswerD_Text, AnswerE_Text,
    AnswerA_OLE, AnswerB_OLE, AnswerC_OLE, AnswerD_OLE, AnswerE_OLE,
    Solution_Text, SolutionControl, ExhibitControl, PassageID)
SELECT 10000 + sec.base + q.n, 1, q.s, q.n, q.qt,
       CASE WHEN q.img = 1 THEN png.b END,
       q.a, q.b, q.c, q.d, q.e,
       CASE WHEN q.aimg = 1 THEN png.b END, CASE WHEN q.aimg = 1 THEN png.b END,
       CASE WHEN q.aimg = 1 THEN png.b END, CASE WHEN q.aimg = 1 THEN png.b END,
       CASE WHEN q.aimg = 1 THEN png.b END,
       q.sol, q.sc, q.ex, q.pid
FROM q JOIN sec ON sec.name = q.s CROSS JOIN png
ORDER BY sec.base, q.o;

INSERT INTO t_Questions (UniqueID, TestNumber, TestSection, QuestionNumber, QuestionOrder, GeneralTopic, SubTopic,
    Answer, CorrectAnswer, CorrectlyAnswered, Marked, TimeToAnswer)
SELECT 10000 + sec.base + q.n, 1, q.s, q.n, q.o, q.gt, q.st, '', q.ca, 0, 0, '1899-12-30 00:00:00'
FROM q JOIN sec ON sec.name = q.s
ORDER BY sec.base, q.o;

-- ---------------------------------------------------------------------------------------------
-- Reading passage 1 (original text).
-- ---------------------------------------------------------------------------------------------

INSERT INTO lt_ReadingPassages (PassageID, ReaComPasRTF) VALUES (1,
'<html><body style="font-family:Georgia,serif;font-size:14px">
<h3>The Hardest Tissue</h3>
<p>(1) Tooth enamel is the hardest substance the human body makes. About ninety-six percent of it is mineral, chiefly crystals of hydroxyapatite, a calcium phosphate. The crystals are long and thin and are bundled into rods that run from the inner dentin toward the surface of the tooth. Because the rods interlock, a crack that starts in one of them tends to be turned aside rather than running straight through the tooth.</p>
<p>(2) Hardness, however, is not the same as durability. Enamel is formed before a tooth erupts by cells called ameloblasts. When the tooth breaks through the gum, these cells are lost, and with them the body''s ability to build new enamel. Bone can heal a fracture; enamel cannot. Whatever is worn away by grinding or dissolved by acid is gone for good.</p>
<p>(3) The mouth is not defenceless. Saliva carries calcium and phosphate ions that can be redeposited on the enamel surface after an acidic meal, and small amounts of fluoride help form a crystal that resists acid better than the original mineral. This surface exchange can reverse the earliest stages of decay, but it cannot restore enamel that has already broken away.</p>
<p>(4) For this reason dentists place great weight on prevention. Sealants cover the deep grooves of the back teeth where bacteria collect, and regular cleaning removes the plaque that produces acid. Such measures are not cosmetic extras: they guard a tissue that, once damaged, the body has no means of replacing.</p>
</body></html>');

-- ---------------------------------------------------------------------------------------------
-- Standard scores: one row for every raw score 0..N of each scored section, N being the number
-- of questions in test 1; 'Total Science' covers Biology + Chemistry + Organic Chemistry.
-- StandardScore = 1 + raw * 29 / N (integer division), so 0 -> 1 and N -> 30.
-- ---------------------------------------------------------------------------------------------

WITH m(sect, mx) AS (
    SELECT TestSection, COUNT(*) FROM t_Questions
    WHERE TestNumber = 1 AND GeneralTopic <> 'Instructions'
    GROUP BY TestSection
    UNION ALL
    SELECT 'Total Science', COUNT(*) FROM t_Questions
    WHERE TestNumber = 1 AND GeneralTopic <> 'Instructions'
      AND TestSection IN ('Biology', 'Chemistry', 'Organic Chemistry')
),
r(sect, mx, raw) AS (
    SELECT sect, mx, 0 FROM m
    UNION ALL
    SELECT sect, mx, raw + 1 FROM r WHERE raw < mx
)
INSERT INTO lt_StandardScores (TestSection, RawScore, StandardScore)
SELECT sect, raw, 1 + raw * 29 / mx FROM r ORDER BY sect, raw;

DROP TABLE q;
DROP TABLE sec;
DROP TABLE png;

COMMIT;
