# Writes the ARF workbooks of report 1002 (STR): ARF_Good.xlsx, a client workbook as the program
# expects it, and one workbook per kind of fault, each a few cells changed from the good one.
# Sheets ARFRPT, ARFBRC, ARFACC, ARFTRN, ARFINP, ARFLPE: header in row 5, one record per row from
# row 6; column A (SrNo) numbers the records of a sheet, and ARFINP and ARFLPE share one series.
# Run: python3 make_arf_workbooks.py (in this folder).
import xlsx

BATCH = [  # ARFBAT: label in E, value in F, rows 2..26
    ("ReportType", "STR"), ("DataStructureVersion", "1.0"), ("ReportingEntityName", "Sample Co-operative Bank Ltd"),
    ("ReportingEntityCategory", "BA"), ("RERegistrationNumber", "RBI-2020-123"), ("FIUREID", "BAXYZ12345"),
    ("POName", "Asha Rao"), ("PODesignation", "Principal Officer"), ("Address", "12 MG Road"), ("City", "Pune"),
    ("StateCode", "MH"), ("PinCode", "411001"), ("CountryCode", "IN"), ("Telephone", "020-2550100"),
    ("Mobile", "9800000001"), ("Fax", ""), ("POEmail", "po@samplebank.in"), ("BatchNumber", "1"),
    ("BatchDate", "2024-05-10"), ("MonthOfReport", "04"), ("YearOfReport", "2024"), ("OperationalMode", "P"),
    ("BatchType", "N"), ("OriginalBatchID", ""), ("ReasonOfRevision", "")]

ADDR = ["Address", "City", "StateCode", "PinCode", "CountryCode"]
SECOND = ["SecondAddress", "SecondCity", "SecondStateCode", "SecondPinCode", "SecondCountryCode"]
SHEETS = {  # header row (from column A), then the records
    "ARFRPT": (["SrNo", "ReportSerialNum", "OriginalReportSerialNum", "MainPersonName", "SourceOfAlert",
                "AlertIndicator1", "AlertIndicator2", "AlertIndicator3", "SuspicionDueToProceedsOfCrime",
                "SuspicionDueToUnusualComplexity", "SuspicionDueToNoEcoRationale", "SuspicionDueToFinancingOfTerrorism",
                "AttemptedTransaction", "GroundsOfSuspicion", "DetailsOfInvestigations", "LEAInformed", "LEADetails",
                "PriorityRating", "ReportCoverage"],
               [[1, 1, "", "Ravi Kumar", "SA", "TY01", "TY02", "TY05", "N", "Y", "Y", "N", "N",
                 "Cash deposits just below the reporting threshold", "Statements for April 2024 reviewed", "N", "", "P2", "C"],
                [2, 2, "", "Sunrise Traders Pvt Ltd", "EM", "TY03", "", "", "Y", "N", "Y", "N", "N",
                 "Payments from unrelated overseas parties", "Buyer not traceable", "Y", "Local police, ref 45/2024", "P1", "P"]]),
    "ARFBRC": (["SrNo", "ReportSerialNum", "BranchRefNum", "BranchName"] + ADDR + ["Telephone", "Mobile", "Fax", "BranchEmail"],
               [[1, 1, "BR001", "Pune Main", "1 FC Road", "Pune", "MH", "411004", "IN", "020-2550200", "", "", "pune@samplebank.in"],
                [2, 2, "BR002", "Mumbai Fort", "5 DN Road", "Mumbai", "MH", "400001", "IN", "022-2266000", "9800000002", "", ""]]),
    "ARFACC": (["SrNo", "ReportSerialNum", "BranchRefNum", "AccountNumber", "AccountType", "HolderName", "DateOfOpening",
                "RiskRating", "AccountStatus", "DateOfClosing", "CumulativeCreditTurnover", "CumulativeDebitTurnover",
                "CumulativeCashDepositTurnover", "CumulativeCashWithdrawalTurnover"],
               [[1, 1, "BR001", "SB1001", "SB", "Ravi Kumar", "2019-06-01", "H", "A", "", 900000, 850000, 600000, 300000],
                [2, 2, "BR002", "CA2001", "CA", "Sunrise Traders Pvt Ltd", "2018-01-15", "M", "A", "", 5000000, 4500000, 1000000, 500000]]),
    "ARFTRN": (["SrNo", "ReportSerialNum", "BranchRefNum", "AccountNumber", "DateOfTransaction", "TransactionID",
                "TransactionMode", "DebitCredit", "Amount", "Currency", "ProductType", "InstrumentNumber", "Remarks"],
               [[1, 1, "BR001", "SB1001", "2024-04-03", "T0001", "C", "C", 490000, "INR", "SB", "", "Cash deposit"],
                [2, 1, "BR001", "SB1001", "2024-04-05", "T0002", "T", "D", 350000, "INR", "SB", "", ""],
                [3, 2, "BR002", "CA2001", "2024-04-10", "T0003", "Q", "C", 1200000, "INR", "CA", "000123", "Cheque from overseas buyer"]]),
    "ARFINP": (["SrNo", "ReportSerialNum", "CustomerId", "AccountNumber", "PersonName", "Gender", "RelationFlag",
                "DateOfBirth", "PAN", "Occupation"] + ADDR + SECOND + ["Phone", "Email"],
               [[1, 1, "C1001", "SB1001", "Ravi Kumar", "M", "A", "1980-02-11", "ABCPK1234F", "Trader",
                 "14 Camp Road", "Pune", "MH", "411001", "IN", "3 Lake View", "Lonavala", "MH", "410401", "IN", "9800000011", ""],
                [2, 2, "C2002", "CA2001", "Anil Shah", "M", "B", "1975-09-30", "BCDPS2345G", "Director",
                 "8 Marine Lines", "Mumbai", "MH", "400002", "IN", "", "", "", "", "", "", "anil@example.com"]]),
    "ARFLPE": (["SrNo", "ReportSerialNum", "CustomerId", "AccountNumber", "PersonName", "ConstitutionType", "RelationFlag",
                "DateOfIncorporation", "PAN", "RegistrationNumber"] + ADDR + SECOND + ["Phone", "Email"],
               [[3, 2, "C2001", "CA2001", "Sunrise Traders Pvt Ltd", "C", "A", "2010-04-01", "AAACS1234K", "U51909MH2010PTC123456",
                 "22 Andheri East", "Mumbai", "MH", "400069", "IN", "", "", "", "", "", "022-2800000", ""]]),
}
KEY0 = [("KEY01", "ARFRPT", "Every report has a ReportSerialNum", ["TRUE", "TRUE"]),
        ("KEY02", "ARFACC", "Every account belongs to a report of ARFRPT", ["TRUE", "TRUE"])]


def book(cells=None, key0=KEY0):
    """The good workbook, with cells = {"SHEET!A1": value} put over it."""
    bat = {"A1": "ARFBAT - batch"}
    for i, (tag, value) in enumerate(BATCH):
        col = xlsx.col_letters(i + 1)
        bat.update({"E%d" % (i + 2): tag, "F%d" % (i + 2): value, col + "30": tag, col + "31": "=F%d" % (i + 2)})
    sheets = {"ARFBAT": bat}  # row 31 (=F2, =F3, ...) under the tags of row 30: the batch as one row
    for name, (head, rows) in SHEETS.items():
        s = sheets[name] = {"A1": name}
        for r, row in enumerate([head] + rows):
            s.update({xlsx.col_letters(c + 1) + str(r + 5): v for c, v in enumerate(row)})
    key = sheets["KEY0"] = {}
    for c, (rule, sheet, text, results) in enumerate(key0):
        col = xlsx.col_letters(c + 1)
        for r, v in enumerate(["Check %d" % (c + 1), rule, sheet, text] + results):
            key[col + str(r + 1)] = v
    for ref, value in (cells or {}).items():
        name, cell = ref.split("!")
        sheets[name][cell] = value
    return list(sheets.items())


FAULTS = {
    "ARF_Good.xlsx": {},
    "ARF_LessThan.xlsx": {"ARFRPT!N7": "Amount < 10 lakh"},
    "ARF_GreaterThan.xlsx": {"ARFRPT!O7": "Turnover > income"},
    "ARF_WrongType.xlsx": {"ARFBAT!F2": "CTR"},
    # one fault on a leaf of each kind of record (batch, report, account, branch, transaction, person),
    # and one on an account whose number ends in a space, so that no row of ARFACC is found for it
    "ARF_SchemaErrors.xlsx": {"ARFBAT!F18": "po.samplebank.in", "ARFRPT!R7": "P9", "ARFACC!E7": "",
                              "ARFBRC!H6": "411-004", "ARFTRN!H7": "X", "ARFINP!H6": "11/02/1980", "ARFLPE!L6": "",
                              "ARFACC!D6": "SB1001 ", "ARFACC!H6": "X"},
    # leaf rules of each kind, and the six rules that the program maps by their message; account
    # SB1002 (row 8) has no person at all, so no row is found for its holder
    "ARF_DqrErrors.xlsx": dict({"ARFBAT!F20": "2099-01-01", "ARFRPT!Q7": "", "ARFACC!C7": "BR009", "ARFBRC!H6": "4110",
                                "ARFTRN!D8": "CA9999", "ARFINP!I6": "ABCCK1234F",
                                "ARFINP!G7": "C", "ARFINP!G6": "C", "ARFTRN!G7": "C",
                                "ARFACC!K6": 400000, "ARFACC!L6": 300000, "ARFACC!M6": 400000},
                               **{"ARFACC!" + xlsx.col_letters(c + 1) + "8": v for c, v in
                                  enumerate([3, 1, "BR001", "SB1002"] + SHEETS["ARFACC"][1][0][4:])}),
}

if __name__ == "__main__":
    for name, cells in FAULTS.items():
        xlsx.write(name, book(cells))
    xlsx.write("ARF_KeyErrors.xlsx", book(key0=[KEY0[0][:3] + (["TRUE", "FALSE"],), KEY0[1][:3] + (["FALSE", "TRUE"],)]))
